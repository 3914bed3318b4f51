/*
 * Drives a floating directional pad used in player mode. A touch that begins inside it, and is not
 * the camera-rotation finger, moves the pad under that finger and claims it. While the finger is
 * held, its offset from the pad centre, clamped to the unit circle, moves the cursor and sets
 * value. On release the cursor recentres and the pad goes back to its saved position.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchDpad : TouchItem {

    public RectTransform Cursor;

    internal Vector2 value;

    Image cursorImage;
    void Awake()
    {
        // baseMul 2 makes ApplyPos size the pad at twice the base item size.
        baseMul = 2;
        cursorImage = Cursor.GetComponent<Image>();
    }

    internal override string GetXmlType() { return "dPad"; }

    internal override void CheckColor(bool isSelectInEdit)
    {
        base.CheckColor(isSelectInEdit);
        if (cursorImage && editImg)
            cursorImage.color = editImg.color;
        // The edit image is shown only while the editor is open.
        editImg.enabled = TouchsEdit.isOpen;
    }

    internal override void UpEdit(TouchsEdit edit, bool isPlayer, bool isCar)
    {
        gameObject.SetActive(isPlayer);
        ApplyPos();
    }

    void CheckPressed(int camRotFingerID)
    {
        if (fingerId != -1)
            return;

        int count = Input.touchCount;
        for (int i = 0; i < count; i++)
        {
            Touch touch = Input.touches[i];

            // Skips the camera-rotation finger and any touch that did not just begin.
            if (camRotFingerID == touch.fingerId || touch.phase != TouchPhase.Began)
                continue;

            if ( isIntersect(touch.position))
            {
                Vector2 loc = nHelp.MouseToLocal(mainRect, touch.position);
                Vector2 scaleMul = mainRect.sizeDelta;
                // Treats loc as a fraction of mainRect with y measured upward, so y becomes
                // negative from the top. For example, loc (0.25, 0.75) on an 800x400 rect gives
                // (200, -100).
                ourRect.anchoredPosition = new Vector2(loc.x * scaleMul.x, -scaleMul.y + scaleMul.y * loc.y);
                fingerId = touch.fingerId;
            }
        }
    }

    internal bool UpPressed(int camRotFingerID)
    {
        if (fingerId == -1)
            CheckPressed(camRotFingerID);

        if (fingerId == -1)
            return false;

        Touch touch = hInput.TouchByFingerId(fingerId);
        if (nHelp.isPressed(touch))
        {
            Vector2 loc = nHelp.MouseToLocal(ourRect, touch.position);
            // Maps 0..1 inside the pad to -1..1 around its centre, so (0.75, 0.5) becomes (0.5,
            // 0). Longer vectors are normalized so diagonals stay at length 1.
            loc = (loc - new Vector2(0.5f, 0.5f)) * 2f;

            if (loc.magnitude > 1)
                loc = loc.normalized;

            Cursor.anchoredPosition = nHelp.Mul(loc, Cursor.rect.size);

            // value negates x, while the cursor uses loc unchanged.
            value = new Vector2(-loc.x, loc.y);
        }
        else
        {
            Cursor.anchoredPosition = Vector2.zero;
            fingerId = -1;
            // Returns the pad to its saved pos after the finger moved it.
            ApplyPos();
            return false;
        }

        return true;
    }

    public void Up(InputControl inputControl, int camRotFingerID)
    {
        bool isNeed = inputControl.current is PlayerControl;
        if (isNeed && UpPressed(camRotFingerID))
            gameObject.SetActive(true);
        else
        {
            gameObject.SetActive(false);
            value = Vector2.zero;
        }
    }
}
