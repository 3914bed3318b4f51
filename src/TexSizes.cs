/*
 * Runs in edit mode too: ticking print makes the next Update collect every loaded Texture once,
 * and OnGUI draws each one as an 80-pixel tile, top to bottom, starting a new column 90 pixels to
 * the right when the screen height runs out.
 */
using UnityEditor;
using UnityEngine;
using System.Collections.Generic;



[ExecuteInEditMode]
public class TexSizes : MonoBehaviour {

	List<Texture> list = new List<Texture>();

	public bool print = false;

	void Update () {
		if(!print)return;
		print = false;
		list = new List<Texture>(Resources.FindObjectsOfTypeAll<Texture>());
	}

	void OnGUI()
	{
		int y = 0;
		int x = 10;
		for(int i=0;i!=list.Count;i++)
		{
			Rect pos = new Rect(x, y, 80,80);
			GUI.DrawTexture(pos, list[i]);

			y += 90;
			if(y+80 > Screen.height)
			{
				y = 0;
				x += 90;
			}

		}
	}
}
