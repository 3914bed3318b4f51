/*
 * Gives each car its own copies of its body and wheel materials, writes colour, metallic and gloss
 * values into them, and swaps the shared originals on every child MeshRenderer for those copies.
 * Start must call Init on both Mat entries before Apply and before the renderer swap, because both
 * work only on the copies. ChangeView randomises the body paint, and SaveLoad writes or reads a
 * CarMaterial XML element whose texture name is matched against the textures array.
 */
using UnityEngine;
using System.Xml;


public class CarMaterial : MonoBehaviour, SaveLoad, RandomView
{
	[System.Serializable]
	public class Mat
	{
		public Material mat;
		public Color color;
		public float Mettalic = 0.3f; 
		public float Gloss = 0.6f; 
		
		internal Material usedMatreial;
		
		public Mat ()
		{
			
		}
		
		internal void Init ()
		{
			if (mat) {
				// The copy keeps colour and float changes off the shared asset. Without a source
				// material no copy exists and Apply does nothing.
				usedMatreial = Object.Instantiate (mat);
			}
		}
		
		internal void Apply (Texture texture, bool useTex)
		{
			if (usedMatreial) {
				usedMatreial.color = color;
				if (useTex) {
					usedMatreial.SetTexture ("_Main", texture);
				}
				usedMatreial.SetFloat ("_Mettalic", Mettalic);
				// Only the value sent to the shader is capped: a Gloss of 1.0 stays 1.0 here, but
				// the shader receives 0.98.
				usedMatreial.SetFloat ("_Gloss", Mathf.Min (Gloss, 0.98f));
			}
		}
		
		internal void SaveLoad (System.Xml.XmlElement el, bool isSave)
		{
			nHelp.Float (el, "Mettalic", ref Mettalic, 0);
			nHelp.Float (el, "Gloss", ref Gloss, 0);
			nHelp.Color (el, "Color", ref color);
		}
	}
	
	[TooltipAttribute ("Body")]
	public Mat body = new Mat ();
	[TooltipAttribute ("Wheel")]
	public Mat wheel = new Mat ();
	
	public Texture texture;
	public Texture[] textures;
	
	private static Texture2D whiteTexture;
	
	internal CarPaintItems paintItems;
	
	
	private void Start ()
	{
		paintItems = GetComponent<CarPaintItems> ();
		body.Init ();
		wheel.Init ();
		Apply ();
		ChangeDefMatToNewOnAll ();
	}
	internal void Apply ()
	{
		// The painted render texture is used when paint items exist and report that they are
		// needed. Otherwise the chosen texture is used, and it may be null.
		Texture useTexture = paintItems && paintItems.isNeedUse () ? paintItems.textureRt : texture;
		body.Apply (useTexture, true);
		wheel.Apply (null, false);
	}
	
	public void ChangeView ()
	{
		body.color = CarColorGenerator.Generate ();
		body.Mettalic = mRandom.Range (0.3f, 0.8f);
		body.Gloss = mRandom.Range (0.3f, 0.8f);
		texture = null;
		if (paintItems) {
			paintItems.SetUsed (false);
		}
		Apply ();
	}
	
	private void ChangeDefMatToNewOnAll ()
	{
		MeshRenderer[] ms = GetComponentsInChildren<MeshRenderer> ();
		
		foreach (MeshRenderer m in ms) {
			Material[] mats = m.sharedMaterials;
	for (int i = 0; i < mats.Length; i++) {
    if (mats[i] == body.mat) {
        mats[i] = body.usedMatreial;
    }
    if (mats[i] == wheel.mat) {
        mats[i] = wheel.usedMatreial;
    }
}
			// The sharedMaterials getter returns a copy of the array, so the edited array must be
			// assigned back to take effect.
			m.sharedMaterials = mats;
		}
	}
	
	public void SaveLoad (XmlElement _el, bool isSave)
	{
		XmlElement el = isSave ? nHelp.Add (_el, "CarMaterial") : nHelp.Get (_el, "CarMaterial");
		if (el != null) {
			nHelp.NowSave (el, isSave);
			if (isSave) {
				body.SaveLoad (nHelp.Add (el, "Body"), isSave);
				wheel.SaveLoad (nHelp.Add (el, "Wheels"), isSave);
				nHelp.SetString (el, "Texture", texture ? texture.name : string.Empty);
			} else {
				body.SaveLoad (nHelp.Get (el, "Body"), isSave);
				wheel.SaveLoad (nHelp.Get (el, "Wheels"), isSave);
				SetTextureName (nHelp.GetString (el, "Texture", string.Empty));
			}
		}
	}
	void SetTextureName (string set)
	{
		if (set == string.Empty) {
			texture = null;
		} else {
			// The loop has no break, so the last matching name wins. If no name matches, texture
			// keeps its previous value.
			for (int i=0; i<textures.Length; i++) {
				if (textures [i] && textures [i].name == set) {
					texture = textures [i];
				}
			}
		}
		Apply ();
	}
}
