using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Typed commands of the settings page, the touch controls and the split screen.</summary>
static partial class Program
{
	/// <summary>Sets the split-screen player count (1..4), as the game's menu would; prints each player's view and input.</summary>
	static void Players(string[] a)
	{
		if (a.Length > 0)
		{
			int n = Int(a, 1);
			if (n < 1 || n > 4)
				throw new ArgumentException("1 to 4 players");
			SplitScreen.me.count = n;
		}
		for (int i = 0; i < 4; i++)
		{
			InputControl input = SceneBuilder.Player(i);
			if (!input)
				continue;
			RectTransform view = input.rectUI;
			string from = (input.isInputKeyBoard ? "keyboard" : "") + (input.isInputKeyBoard && input.isJoyInput ? " + " : "")
				+ (!input.isJoyInput ? "" : input.inputFromJoy ? "joystick " + input.inputFromJoy.index : "any joystick");
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "player {0}: view at {1:0} {2:0} size {3:0}x{4:0}, input {5}, camera {6}, controls {7}",
				i + 1, view.anchoredPosition.x, view.anchoredPosition.y, view.sizeDelta.x, view.sizeDelta.y, from == "" ? "none" : from,
				input.unityCam.name, input.current ? input.current.name : "nothing"));
		}
	}

	/// <summary>Each widget of the open settings page: label, value and its centre on the screen (to click); then the quality level and blend weights in force.</summary>
	static void SettingsPage(string[] a)
	{
		if (!MenuEsc.me || !MenuEsc.me.pages[MenuEsc.pageSettings].activeSelf)
			throw new ArgumentException("the settings page is not open (key tap Escape, then press MenuEsc(Clone) MenuEsc ShowPage 1)");
		foreach (MenuButton it in MenuEsc.me.pages[MenuEsc.pageSettings].GetComponentsInChildren<MenuButton>(true))
		{
			Transform label = it.transform.parent.Find(it.name + " Label");
			string val = it is MenuSettingText ? ((MenuSettingText)it).GetValue()
				: it is MenuSettingBool ? ((MenuSettingBool)it).GetBool().ToString() : ((MenuSliderOver)it).GetValue();
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-18} {1,-26} {2,-10} at {3}{4}", it.name,
				label ? label.GetComponent<Text>().text : "", val, Centre(it.GetComponent<RectTransform>()), it.gameObject.activeInHierarchy ? "" : " (hidden)"));
		}
		Console.WriteLine("quality level " + QualitySettings.GetQualityLevel() + ", blend weights " + QualitySettings.blendWeights);
	}

	/// <summary>Player 1's touch controls: each item's layout (share of the view, size), centre and state.</summary>
	static void TouchsState(string[] a)
	{
		InputControl input = SceneBuilder.Player(0);
		if (!input || !input.touchs)
			throw new ArgumentException("no touch controls yet (they come with the first touch)");
		Console.WriteLine("touchs " + input.touchs.curInches + (TouchsEdit.isOpen ? " editor open" : "") + " stick " + input.touchs.dPadValue);
		foreach (TouchItem it in input.touchs.GetComponentsInChildren<TouchItem>(true))
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-14} x {1:0.00} y {2:0.00} size {3:0.00} at {4}{5}{6}", it.name,
				it.pos.x, it.pos.y, it.size, Centre(it.GetComponent<RectTransform>()), it.gameObject.activeSelf ? "" : " (hidden)",
				it is TouchBut && ((TouchBut)it).isPressed ? " pressed" : ""));
	}

	static Vector2 lastTapPos;
	static float lastTapTime = -1;
	static int lastTapCount;

	/// <summary>As a touch screen counts taps: a finger down within 0.5 s and 50 px of the last one taps once more.</summary>
	static int TapCount(Vector2 p)
	{
		bool again = lastTapTime >= 0 && Time.realtimeSinceStartup - lastTapTime < 0.5f && (p - lastTapPos).magnitude < 50;
		lastTapCount = again ? lastTapCount + 1 : 1;
		lastTapTime = Time.realtimeSinceStartup;
		lastTapPos = p;
		return lastTapCount;
	}

	/// <summary>The rect's centre in screen pixels (the stand-in's UI space before a canvas camera's projection).</summary>
	static string Centre(RectTransform r)
	{
		Vector3 c = r.TransformPoint(r.rect.position + r.rect.size * 0.5f);
		return string.Format(CultureInfo.InvariantCulture, "{0:0} {1:0}", c.x, c.y);
	}
}
