/*
 * Runs the layout editor for touch controls. Opening it pauses time, records each item's pos and
 * size, and chooses player or car mode from the controlled object. Each frame it colours the
 * selected item, shows the items for that mode, and selects an item under a new mouse press or
 * touch. It drags the selected item with the mouse or the same finger and copies the size slider
 * into it. Closing saves the layout, resets to defaults, or through Cansel restores the recorded
 * values, and OnDisable resumes time.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchsEdit : MonoBehaviour {

    public static bool isOpen;
    static internal bool nowPlayer = true;

    TouchItem[] items;
    internal TouchItem cur;
    
    public Image showImg;

    public RectTransform rootButtons;
    public Image EditUnder;

    public MenuSliderPanel size;
    

    bool isMousePress;
    internal Vector2 startMoveOffset;
    InputControl input;
    internal int fingerId = -1;

    void Awake()
    {
        size.moveByStep = 7;
        size.min = 0.2f;
        rootButtons.gameObject.SetActive(false);
        // Starts hidden, and activating the GameObject is what opens the editor.
        gameObject.SetActive(false);
    }

    public void Init(Touchs touchs, InputControl setInput)
    {
        input = setInput;
        // Passing true includes inactive items, so hidden ones are also initialized with
        // input.rectUI.
        items = touchs.GetComponentsInChildren<TouchItem>(true);
        foreach (TouchItem item in items)
        {
            item.Init(input.rectUI);
        }
    }

    void OnEnable()
    {
        isOpen = true;
        hCursor.CheckState();
        Time.timeScale = 0;
        EditUnder.gameObject.SetActive(true);

        // The mode is refreshed only when an input is set.
        if ( input )
            nowPlayer = input.current is PlayerControl;

        foreach (TouchItem item in items)
        {
            // These snapshots are what Cansel restores.
            item.wasPos = item.pos;
            item.wasSize = item.size;
            item.ApplyPos();
        }
    }

    void OnDisable()
    {
        isOpen = false;
        hCursor.CheckState();
        Time.timeScale = 1;
        EditUnder.gameObject.SetActive(false);

        // items is null if the editor is disabled before Init.
        if ( items != null )
        foreach (TouchItem item in items)
        {
            item.CheckColor(false);
        }
    }

    void Update()
    {
        foreach (TouchItem item in items)
        {
            item.CheckColor(cur == item);
            item.ApplyPos();
            // isCar is always the inverse of nowPlayer, so each item gets exactly one mode.
            item.UpEdit(this, nowPlayer, !nowPlayer);
        }

        UpSelect();
        UpMove();
    }

    void UpSelect()
    {

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            foreach (TouchItem item in items)
            {
                if (item.isIntersect(Input.mousePosition))
                {
                    SetCur(item);
                    // A mouse selection clears fingerId so that UpMove drags by mouse.
                    fingerId = -1;
                    isMousePress = true;
                    // The offset between pos and the pointer is kept so that dragging moves the
                    // item by the pointer's motion instead of jumping pos to the pointer.
                    startMoveOffset = cur.pos - nHelp.MouseToLocal_0UP(input.rectUI, Input.mousePosition);
                    return;
                }
            }
        }

        // Touches are checked only when no mouse press selected an item this frame.
        foreach (Touch t in Input.touches)
        {
            if (t.phase == TouchPhase.Began)
            {
                foreach (TouchItem item in items)
                {
                    if (item.isIntersect(t.position))
                    {
                        SetCur (item);
                        fingerId = t.fingerId;
                        isMousePress = false;
                        startMoveOffset = cur.pos - nHelp.MouseToLocal_0UP(input.rectUI, t.position);
                        return;
                    }
                }
            }
        }
    }

    public void ShowEditButtons()
    {
        SetVisibleButtons(!rootButtons.gameObject.activeSelf);
    }

    public void EditFinish()
    {
        GetComponentInParent<Touchs>().SaveCustom();

        SetVisibleButtons(false);
        gameObject.SetActive(false);
    }
    public void ToDef()
    {
        GetComponentInParent<Touchs>().LoadDef(true);
        SetVisibleButtons(false);
        gameObject.SetActive(false);
    }

    public void Cansel()
    {
        foreach (TouchItem item in items)
        {
            item.pos = item.wasPos;
            item.size = item.wasSize;
            item.ApplyPos();
        }

        SetVisibleButtons(false);
        gameObject.SetActive(false);
    }

    void SetVisibleButtons(bool b)
    {
        rootButtons.gameObject.SetActive(b);
    }

    void SetCur(TouchItem set)
    {
        cur = set;
        if (cur)
        {
            size.SetCur(cur.size);
        }else{
            isMousePress = false;
            fingerId = -1;
        }
    }

    void UpMove()
    {
        if (!cur)
            return;

        // The selected item's size follows the slider every frame.
        cur.size = size.GetCur();

        if (isMousePress)
        {
            if (Input.GetKey(KeyCode.Mouse0))
            {
                Vector2 lc = nHelp.MouseToLocal_0UP(cur.mainRect, Input.mousePosition);
                lc += startMoveOffset;
                // The new pos is the pointer in the MouseToLocal_0UP space plus the grab offset,
                // the same space the offset was taken in.
                cur.pos = lc;
            }
            else
                isMousePress = false;
        }
        else if (fingerId != -1)
        {
            Touch touch = hInput.TouchByFingerId(fingerId);
            if (nHelp.isPressed(touch))
            {
                Vector2 lc = nHelp.MouseToLocal_0UP(cur.mainRect, touch.position);
                lc += startMoveOffset;
                cur.pos = lc;
            }
            else
                fingerId = -1;
        }

        // ApplyPos clamps pos to 0..1 and moves it out of the reserved corner, so a drag past the
        // rect is pulled back.
        cur.ApplyPos();
    }
}
