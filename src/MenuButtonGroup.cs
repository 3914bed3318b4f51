using UnityEngine;

/// <summary>
/// A tab of its MenuGroup: pressing it shows its content and hides the content of the other
/// MenuButtonGroups of the group, then runs its onClick.
/// </summary>
public class MenuButtonGroup : MenuButton
{
	public GameObject content;

	protected override void Press()
	{
		if (focusManger)
		{
			for (int i = 0; i < focusManger.buttons.Count; i++)
			{
				MenuButtonGroup other = focusManger.buttons[i] as MenuButtonGroup;
				if (other && other != this && other.content)
				{
					other.content.SetActive(false);
				}
			}
		}
		if (content)
		{
			content.SetActive(true);
		}
		base.Press();
	}
}
