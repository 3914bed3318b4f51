using UnityEngine;

/// <summary>
/// An on/off value, shown by its check mark; a press turns it over.
/// </summary>
public class MenuSettingBool : MenuButton
{
	public GameObject check;
	bool value;

	internal bool GetBool()
	{
		return value;
	}

	internal void SetBool(bool set)
	{
		value = set;
		if (check)
		{
			check.SetActive(set);
		}
	}

	protected override void Press()
	{
		SetBool(!value);
		Changed();
		base.Press();
	}
}
