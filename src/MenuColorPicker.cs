using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The colour field of a MenuColor. The mouse pressed on it picks the colour under it: across
/// is the hue, up goes from black through the full hue (middle) to white.
/// </summary>
public class MenuColorPicker : MonoBehaviour
{
	static List<MenuColorPicker> shown = new List<MenuColorPicker>();

	internal MenuColor owner;
	bool isPress;

	internal static bool IsUnderMouse()
	{
		return MenuSliderPanel.IsUnderMouse(shown);
	}

	void OnEnable()
	{
		shown.Add(this);
	}

	void OnDisable()
	{
		shown.Remove(this);
		isPress = false;
	}

	void Update()
	{
		RectTransform rt = GetComponent<RectTransform>();
		if (Input.GetMouseButtonDown(0) && nHelp.isMouseIntersect(rt, Input.mousePosition))
		{
			isPress = true;
		}
		isPress &= Input.GetMouseButton(0);
		if (isPress && owner)
		{
			Vector2 p = nHelp.MouseToLocal(rt, Input.mousePosition);
			float y = Mathf.Clamp01(p.y);
			owner.SetColor(Color.HSVToRGB(Mathf.Clamp01(p.x), y < 0.5f ? 1 : 2 - 2 * y, y < 0.5f ? 2 * y : 1));
			owner.Changed();
		}
	}
}
