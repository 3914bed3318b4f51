using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's UI control. MakeActive focuses it in its MenuGroup (focusManger); a mouse click
/// on it, or MakeActive on the one already focused, also presses it (Press: its onClick).
/// Value widgets call onChange when the user changes their value.
/// </summary>
public class MenuButton : MonoBehaviour
{
	public UnityEvent onClick = new UnityEvent();

	internal MenuGroup focusManger;
	internal bool isSelected;
	internal bool isStaickPos;                          // не двигать при выборе
	internal System.Action<MenuButton> onChange;

	void Awake()
	{
		InitParent();
	}

	protected void InitParent()
	{
		focusManger = GetComponentInParent<MenuGroup>();
		if (focusManger)
		{
			focusManger.buttons.AddIfNotExits(this);
		}
	}

	protected virtual void Update()
	{
		if (Input.GetMouseButtonDown(0) && nHelp.isMouseIntersect(GetComponent<RectTransform>(), Input.mousePosition))
		{
			MakeActive(true);
		}
	}

	internal virtual void MakeActive(bool isMouseKlick)
	{
		if (!focusManger)
		{
			InitParent();
		}
		bool isPress = isMouseKlick || isSelected;
		if (focusManger)
		{
			focusManger.SetActive(this);
		}
		else
		{
			SetSelected(true);
		}
		if (isPress)
		{
			Press();
		}
	}

	protected virtual void Press()
	{
		onClick.Invoke();
	}

	internal void SetSelected(bool set)
	{
		isSelected = set;
		SetContentActive(set);
	}

	internal void SetActive(bool set)
	{
		gameObject.SetActive(set);
	}

	// показывает содержимое, пока кнопка выбрана
	internal virtual void SetContentActive(bool set)
	{
	}

	protected virtual bool isContainValue()
	{
		return false;
	}

	// прозрачная панель не рисуется
	protected void UpPanelColor(RawImage panel)
	{
		panel.enabled = panel.color.a > 0;
	}

	internal void Changed()
	{
		if (onChange != null)
		{
			onChange(this);
		}
	}
}
