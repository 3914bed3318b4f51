/*
 * Base class for movable touch controls. Init ties an item to mainRect and reads its position as
 * fractions of that rect. ApplyPos turns pos and size back into an anchored position and pixel
 * size. SaveLoad passes pos and size through one XML element, and Touchs decides whether that
 * element is read or written. fingerId is -1 while no finger holds the item.
 */
using UnityEngine;
using System.Xml;

public class TouchItem : MonoBehaviour
{
    internal RectTransform ourRect;
    protected UnityEngine.UI.Image editImg;
    protected UnityEngine.UI.RawImage editRawImg;

    internal int fingerId = -1;
    internal Vector2 pos;
    internal Vector2 wasPos;

    internal float size = 1;
    internal float wasSize;
    protected float baseMul = 1;

    internal RectTransform mainRect;

    internal void Init(RectTransform set)
    {
        mainRect = set;
        ourRect = GetComponent<RectTransform>();
        editImg = GetComponent<UnityEngine.UI.Image>();
        editRawImg = GetComponent<UnityEngine.UI.RawImage>();
        
        pos.x = ourRect.anchoredPosition.x / mainRect.sizeDelta.x;
        // Anchored y is negative below the top, so its absolute value gives the downward fraction.
        pos.y = Mathf.Abs(ourRect.anchoredPosition.y) / mainRect.sizeDelta.y;
        CheckColor(false);
    }

    internal void ApplyPos()
    {
        pos.x = Mathf.Clamp01(pos.x);
        pos.y = Mathf.Clamp01(pos.y);

        // If pos has x under 0.4 and y under 0.2, y is raised to 0.2.
        if (pos.x < 0.4f && pos.y < 0.2f)
            pos.y = 0.2f;

        float saveXVal = mainRect.sizeDelta.x * pos.x;
        float saveYVal = -mainRect.sizeDelta.y * pos.y;
        
        ourRect.anchoredPosition = new Vector2(saveXVal, saveYVal);

        // The base side is 20% of mainRect's height times baseMul, scaled by size. For example, a
        // height of 500 with baseMul 1 and size 1.5 gives a 150 square.
        float size0 = mainRect.sizeDelta.y * 0.2f * baseMul;
        ourRect.sizeDelta = new Vector2(size0 * size, size0 * size);
    }

    internal bool isUsable { get { return gameObject.activeSelf; } }

    internal bool isIntersect(Vector2 touchPos)
    {
        // The dpad is hit-tested even while inactive, because it hides itself whenever no finger
        // holds it.
        if (!isUsable && !(this is TouchDpad))
            return false;

        return nHelp.isMouseIntersect(ourRect, touchPos);
    }

    internal virtual void UpEdit(TouchsEdit edit, bool isPlayer, bool isCar) { }

    internal virtual void CheckColor(bool isSelectInEdit)
    {
        float colLvl = 0.1f;
        Color c = isSelectInEdit ? Color.red : new Color(colLvl, colLvl, colLvl);
        if (editImg)
            editImg.color = c;
        if (editRawImg)
            editRawImg.color = c;
    }

    internal virtual void SaveLoad(XmlElement xml)
    {
        nHelp.Float(xml, "x", ref pos.x, pos.x);
        nHelp.Float(xml, "y", ref pos.y, pos.y);
        nHelp.Float(xml, "size", ref size, size);
    }

    internal virtual string GetXmlType() { return string.Empty; }

    internal virtual bool isCanRotCam() { return false; }
}
