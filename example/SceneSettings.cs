using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The escape menu's settings page: one row per setting, each a label (its localized name) and a
/// widget named after the setting: the choices and switches, the sliders, then the key bindings,
/// one column each.
/// </summary>
public partial class SceneBuilder
{
	static readonly string[] textSettings = { "Language", "HardLevel", "Quality", "SSAO", "ColorCorrection", "Anisotropic", "Animation", "Textures", "ActiveDisplay" };
	static readonly string[] boolSettings = { "ShowGui", "Sound_Enabled", "FullScrean", "DefferedRendering", "InvMouseY", "VSync", "Reflection" };
	// name, min, max
	static readonly object[] sliderSettings = { "Sound_Total", 0, 100, "Sound_Effects", 0, 100, "Sound_Music", 0, 100, "Resolution", 10, 100, "DistanceView", 0, 100 };

	static void SettingsPage(GameObject page)
	{
		Rect(page, Vector2.zero, Vector2.one, Center, Vector2.zero, Vector2.zero);
		page.AddComponent<MenuGroup>();
		int row = 0;
		foreach (string name in textSettings)
			SettingText(page, name, 0, row++);
		foreach (string name in boolSettings)
		{
			GameObject go = SettingRow(page, name, 0, row++);
			go.AddComponent<MenuSettingBool>().check = Child(go, "Check", Vector3.zero, true);
		}
		for (int i = 0; i < sliderSettings.Length; i += 3)
		{
			GameObject go = SettingRow(page, (string)sliderSettings[i], 1, i / 3);
			GameObject bar = Child(go, "Slider", Vector3.zero, true);
			Rect(bar, Vector2.zero, Vector2.one, Center, Vector2.zero, Vector2.zero);
			MenuSliderPanel slider = bar.AddComponent<MenuSliderPanel>();
			slider.fill = Child(bar, "Fill", Vector3.zero, true).AddComponent<Image>();
			slider.min = (int)sliderSettings[i + 1];
			slider.max = (int)sliderSettings[i + 2];
			slider.moveByStep = slider.max - slider.min;
			MenuSliderOver over = go.AddComponent<MenuSliderOver>();
			over.slider = slider;
			over.text = Child(go, "Value", Vector3.zero, true).AddComponent<Text>();
		}
		for (int i = 0; i < (int)InputControl.But.Whatch; i++)
			SettingText(page, ((InputControl.But)i).ToString(), 2, i);
	}

	static void SettingText(GameObject page, string name, int column, int row)
	{
		GameObject go = SettingRow(page, name, column, row);
		go.AddComponent<MenuSettingText>().text = Child(go, "Value", Vector3.zero, true).AddComponent<Text>();
	}

	/// <summary>Row `row` of a column (420 px wide, rows 40 px from the top): the label, then the widget (180 x 32).</summary>
	static GameObject SettingRow(GameObject page, string name, int column, int row)
	{
		Vector2 topLeft = new Vector2(0, 1);
		GameObject label = Child(page, name + " Label", Vector3.zero, true);
		Rect(label, topLeft, topLeft, topLeft, new Vector2(column * 420 + 20, -20 - row * 40), new Vector2(200, 32));
		label.AddComponent<Text>().text = name;
		label.AddComponent<Localize>();
		GameObject go = Child(page, name, Vector3.zero, true);
		Rect(go, topLeft, topLeft, topLeft, new Vector2(column * 420 + 230, -20 - row * 40), new Vector2(180, 32));
		go.AddComponent<Image>();
		return go;
	}
}
