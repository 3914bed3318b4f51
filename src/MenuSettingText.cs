using UnityEngine.UI;

/// <summary>
/// A choice of one of values, shown in text; a press steps to the next one.
/// </summary>
public class MenuSettingText : MenuButton
{
	public Text text;
	internal string[] values = new string[0];
	string value = string.Empty;

	internal string GetValue()
	{
		return value;
	}

	internal void SetValue(string set)
	{
		value = set;
		if (text)
		{
			text.text = set;
		}
	}

	protected override void Press()
	{
		if (values.Length > 0)
		{
			int i = System.Array.IndexOf(values, value);
			SetValue(values[(i + 1) % values.Length]);
			Changed();
		}
		base.Press();
	}
}
