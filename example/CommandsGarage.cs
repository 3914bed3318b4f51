using System;
using System.Linq;
using UnityEngine;

static partial class Program
{
	/// <summary>A shown UI control by name (a paint sprite cell also by its sprite's name).</summary>
	static MenuButton ShownControl(string name)
	{
		MenuButton w = UnityEngine.Object.FindObjectsOfType<MenuButton>().FirstOrDefault(b => b.name == name || b is CarPaintSprite && ((CarPaintSprite)b).sprite && ((CarPaintSprite)b).sprite.name == name);
		if (!w)
			throw new ArgumentException("no shown UI control named '" + name + "'");
		return w;
	}

	/// <summary>"click NAME": a mouse click on a shown UI control (focuses and presses it).</summary>
	static void ClickCmd(string[] a)
	{
		ShownControl(a[0]).MakeActive(true);
	}

	/// <summary>"set NAME VALUE | NAME R G B": drags a slider to VALUE or picks a colour, as the mouse would.</summary>
	static void SetCmd(string[] a)
	{
		MenuButton w = ShownControl(a[0]);
		if (w is MenuSliderOver)
			((MenuSliderOver)w).slider.SetCur(Float(a, 2));   // the slider's owner notices the move in its Update
		else if (w is MenuColor)
		{
			((MenuColor)w).SetColor(new Color(Float(a, 2), Float(a, 3), Float(a, 4)));
			w.Changed();
		}
		else
			throw new ArgumentException(a[0] + " is not a slider or a colour");
	}

	/// <summary>"look": player 1's car look (CarMaterial, paint layers), the open garage or buy menu, the shown controls ([sprite] cells).</summary>
	static void LookState()
	{
		InputControl input = SceneBuilder.Player(0);
		Control c = input ? input.current : null;
		CarMaterial m = c ? c.GetComponent<CarMaterial>() : null;
		CarPaintItems p = c ? c.GetComponent<CarPaintItems>() : null;
		System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
		if (m)
			Console.WriteLine(string.Format(inv, "look of {0}: body ({1:0.00} {2:0.00} {3:0.00}) metal {4:0.00} gloss {5:0.00} texture {6}; wheels ({7:0.00} {8:0.00} {9:0.00}) metal {10:0.00} gloss {11:0.00}",
				c.name, m.body.color.r, m.body.color.g, m.body.color.b, m.body.Mettalic, m.body.Gloss, m.texture ? m.texture.name : "-",
				m.wheel.color.r, m.wheel.color.g, m.wheel.color.b, m.wheel.Mettalic, m.wheel.Gloss));
		if (p)
			Console.WriteLine("paint base " + p.baseColor + ", layers: " + (p.items.Count == 0 ? "none" : string.Join(" ", p.items.Select(it => it.sprite.name
				+ (it.isSymetry ? "+sym" : "") + (it.isFlipX ? "+flipX" : "") + (it.isFlipY ? "+flipY" : "")))));
		CarGarageUI g = CarGarageUI.createdCount > 0 ? CarGarageUI.lastCreate : null;
		CarSellUI s = UnityEngine.Object.FindObjectsOfType<CarSellUI>().FirstOrDefault();
		Console.WriteLine("garage " + (g ? "open" + (g.editItem != null ? ", editing layer " + (p.items.IndexOf(g.editItem) + 1) : "") : "closed")
			+ "; buy menu " + (s ? "open: " + s.cost.text : "closed") + "; bought [" + string.Join(" ", CarSell.alreadyBuy) + "]; shown UI: "
			+ string.Join(" ", UnityEngine.Object.FindObjectsOfType<MenuButton>().Select(b => (b is CarPaintSprite ? "[" + ((CarPaintSprite)b).sprite.name + "]" : b.name) + (b.isSelected ? "*" : ""))));
	}
}
