using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A colour shown on image; while it is selected its picker is shown to change it.
/// </summary>
public class MenuColor : MenuButton
{
	public Image image;
	public MenuColorPicker picker;
	Color color = Color.white;

	internal Color GetColor()
	{
		return color;
	}

	internal void SetColor(Color set)
	{
		color = set;
		if (image)
		{
			image.color = set;
		}
	}

	internal override void SetContentActive(bool set)
	{
		if (picker)
		{
			picker.owner = this;
			picker.gameObject.SetActive(set);
		}
	}
}
