using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The focus manager of the MenuButtons under it: they join buttons in their InitParent, and
/// curActive is the one focused (selected).
/// </summary>
public class MenuGroup : MonoBehaviour
{
	internal List<MenuButton> buttons = new List<MenuButton>();
	internal MenuButton curActive;

	internal void SetActive(MenuButton set)
	{
		if (curActive == set)
		{
			return;
		}
		if (curActive)
		{
			curActive.SetSelected(false);
		}
		curActive = set;
		if (curActive)
		{
			curActive.SetSelected(true);
		}
	}
}
