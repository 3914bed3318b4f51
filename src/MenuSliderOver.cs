using UnityEngine.UI;

/// <summary>
/// A value held by its slider (MenuSliderPanel) and shown in text; GetValue / SetValue give it
/// as a string.
/// </summary>
public class MenuSliderOver : MenuButton
{
	public MenuSliderPanel slider;
	public Text text;
	float wasCur;

	internal float GetCur()
	{
		return slider.GetCur();
	}

	internal void SetCur(float set)
	{
		slider.SetCur(set);
		wasCur = slider.GetCur();
		UpText();
	}

	internal string GetValue()
	{
		return GetCur().ToString();
	}

	internal void SetValue(string set)
	{
		SetCur(set.ToFloatSafe());
	}

	void UpText()
	{
		if (text)
		{
			text.text = GetValue();
		}
	}

	// значение, сдвинутое пользователем на слайдере
	protected override void Update()
	{
		base.Update();
		if (slider.GetCur() != wasCur)
		{
			wasCur = slider.GetCur();
			UpText();
			Changed();
		}
	}
}
