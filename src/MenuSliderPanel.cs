using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// A slider from min to max, shown by fill. The mouse or a finger pressed on it drags the value
/// across its width; with moveByStep above zero the value moves in that many steps.
/// </summary>
public class MenuSliderPanel : MonoBehaviour
{
	static List<MenuSliderPanel> shown = new List<MenuSliderPanel>();

	public Image fill;
	public float min = 0;
	public float max = 1;
	public float moveByStep = 0;
	float cur;
	int fingerId = -1;                                   // -2: мышь

	internal float GetCur()
	{
		return cur;
	}

	internal void SetCur(float set)
	{
		cur = Mathf.Clamp(set, min, max);
		if (fill)
		{
			fill.fillAmount = max > min ? (cur - min) / (max - min) : 0;
		}
	}

	internal static bool IsUnderMouse()
	{
		return IsUnderMouse(shown);
	}

	/// <summary>Whether the mouse is over any of the shown widgets (the colour picker asks it too).</summary>
	internal static bool IsUnderMouse<T>(List<T> shownList) where T : Component
	{
		for (int i = 0; i < shownList.Count; i++)
		{
			if (nHelp.isMouseIntersect(shownList[i].GetComponent<RectTransform>(), Input.mousePosition))
			{
				return true;
			}
		}
		return false;
	}

	void OnEnable()
	{
		shown.Add(this);
	}

	void OnDisable()
	{
		shown.Remove(this);
		fingerId = -1;
	}

	void Update()
	{
		RectTransform rt = GetComponent<RectTransform>();
		if (Input.GetMouseButtonDown(0) && nHelp.isMouseIntersect(rt, Input.mousePosition))
		{
			fingerId = -2;
		}
		foreach (Touch t in Input.touches)
		{
			if (t.phase == TouchPhase.Began && nHelp.isMouseIntersect(rt, t.position))
			{
				fingerId = t.fingerId;
			}
		}

		Vector2 p;
		if (fingerId == -2 && Input.GetMouseButton(0))
		{
			p = Input.mousePosition;
		}
		else if (fingerId >= 0 && nHelp.isPressed(hInput.TouchByFingerId(fingerId)))
		{
			p = hInput.TouchByFingerId(fingerId).position;
		}
		else
		{
			fingerId = -1;
			return;
		}

		float alpha = Mathf.Clamp01(nHelp.MouseToLocal(rt, p).x);
		if (moveByStep > 0)
		{
			alpha = Mathf.Round(alpha * moveByStep) / moveByStep;
		}
		SetCur(min + (max - min) * alpha);
	}
}
