/*
 * Runs the touch control layout for one InputControl. Init gathers the buttons, the dpad and all
 * items and sets up the editor. It then loads the default layout for the screen-size class and
 * applies any saved custom layout on top of it. Each Update watches for the triple tap that
 * toggles the editor, reapplies positions when the size changes, and hides buttons while menus or
 * weapon selection are active. It then updates each button and the dpad before tracking a free
 * finger for camera rotation. Layouts are stored as XML under the PlayerPrefs key Touchs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Xml;
using System;

public class Touchs : MonoBehaviour
{
    public static int instanceCount;

    public Text[] text;

    InputControl input;
    TouchItem[] items;
    
    TouchBut[] buts;
    /// <summary>
    /// Indexed by the integer value of InputControl.But, with 22 slots. A slot is null where no
    /// button has that value.
    /// </summary>
    TouchBut[] butByIndex = new TouchBut[22];
    bool isButDisabled;
    
    TouchDpad dPad;

    Vector2 oldResolution;

    void Awake()
    {
        // Stays inactive until Init activates it.
        gameObject.SetActive(false);
        dPad = GetComponentInChildren<TouchDpad>();
    }

    public Inches curInches;

    internal void Init(InputControl setItem)
    {
        input = setItem;


        instanceCount++;

        text = GetComponentsInChildren<Text>();
        items = GetComponentsInChildren<TouchItem>();
        buts = GetComponentsInChildren<TouchBut>();
        for (int i = 0; i < butByIndex.Length; i++)
            butByIndex[i] = Get((InputControl.But)i);


        gameObject.SetActive(true);

        dPad.Init(input.rectUI);
        TouchsEdit edit = GetComponentInChildren<TouchsEdit>(true);


        edit.Init(this, input);
        curInches = GetCurInches();
        Update();

        Canvas canvas = GetComponentInParent<Canvas>();
        canvas.transform.ResetLocal();
        canvas.GetComponent<RectTransform>().FillFull();
        

        LoadDef();
        // Runs after LoadDef, so the values of a saved custom layout are applied on top of the
        // defaults.
        LoadCustom();
    }

    public enum Inches { inc5, inc7, inc10, inc12 };

    internal Inches GetCurInches()
    {
        // With two split-screen users the inch size is halved before the class is chosen. For
        // example, 20 inches counts as 10, which gives inc10.
        float inchMul = SplitScreen.me.count == 2 ? 0.5f : 1;
        if (nuBase.GetInch() * inchMul > 11)
            return Inches.inc12;
        else if (nuBase.GetInch() * inchMul > 8.5f)
            return Inches.inc10;
        else if (nuBase.GetInch() * inchMul > 6.1f)
            return Inches.inc7;
        return Inches.inc5;
    }


    void OnDestroy()
    {
        instanceCount--;
        if (input != null)
            input.touchs = null;
        input = null;
    }

    void Update()
    {
        UpTabs();
        CheckResolution();

        if (TouchsEdit.isOpen)
            return;

        // Buttons hide while the escape menu, a garage UI or weapon selection is up, or while the
        // input is inactive. The loop below runs only when that state changes.
        bool isNeedDisable = MenuEsc.me != null || CarGarageUI.lastCreate || !input.isActiveAndEnabled || WeaponeSelect.isStartSelect;
        if (isButDisabled != isNeedDisable)
        {
            isButDisabled = isNeedDisable;
            for (int i = 0; i < buts.Length; i++)
            {
                buts[i].gameObject.SetActive(!isButDisabled);
            }
        }

        if (isNeedDisable)
            return;

        foreach (TouchBut item in buts)
        {
            item.Up(input, camRot.fingerId);
        }

        // Buttons and the dpad are updated before UpCamRotFingerId, so their finger claims are
        // already set when camera rotation looks for a free touch.
        dPad.Up(input, camRot.fingerId);

        UpCamRotFingerId();

        // A change of inch class reloads that class's defaults and deletes the custom layout.
        if (curInches != GetCurInches())
        {
            curInches = GetCurInches();
            LoadDef(true);
        }
    }

    void CheckResolution()
    {
        // Positions are stored as fractions, so a size change only needs ApplyPos on each item.
        if (oldResolution != input.rectUI.rect.size)
        {
            oldResolution = input.rectUI.rect.size;
            foreach (TouchItem item in items)
            {
                item.ApplyPos();
            }
        }
    }

    float timeTabs;
    void UpTabs()
    {
        // After the editor is toggled, further triple taps are ignored for 500 ms.
        if (timeTabs > 0 && nTime.Ms - timeTabs < 500)
            return;

        timeTabs = 0;

        if (MenuEsc.me)
            return;

        int count = Input.touchCount;
        for (int i = 0; i < count; i++)
        {
            Touch t = Input.touches[i];

            if (t.phase == TouchPhase.Ended && t.tapCount >= 3)
            {
                Vector2 local = nHelp.MouseToLocal(input.rectUI, t.position);
                // Only a triple tap with local x in 0.3..0.7 and y in 0.7..1, and not on any item,
                // toggles the editor.
                if (local.x < 0.3f || local.x > 0.7f || local.y < 0.7f || local.y > 1)
                    continue;

                if (items.Any((touchBut) => { return touchBut.isIntersect(t.position); }))
                    return;

                TouchsEdit edit = GetComponentInChildren<TouchsEdit>(true);
                // If the editor is open, Cansel restores the recorded layout and closes it.
                // Otherwise the editor opens.
                if (edit.gameObject.activeSelf)
                    edit.Cansel();
                else
                    edit.gameObject.SetActive(true);
                timeTabs = nTime.Ms;

                return;
            }
        }
    }

    internal void StartEdit()
    {
        TouchsEdit edit = GetComponentInChildren<TouchsEdit>(true);
        edit.gameObject.SetActive(true);
    }

    TouchBut Get(InputControl.But but)
    {
        return buts.FirstOrDefault((b) => { return b.but == but; });
    }

    public float GetPressedValue(InputControl.But but)
    {
        TouchBut touchBut = butByIndex[(int)but];
        // A missing button reads 0 and a pressed one reads 1, with nothing in between.
        return touchBut != null && touchBut.isPressed ? 1 : 0;
    }

    public bool isPressed(InputControl.But but)
    {
        return GetPressedValue(but) > 0.5f;
    }

    class CamRot
    {
        internal int fingerId = -1;
        internal Vector2 lastPos;
        internal Vector2 velocity;
    }

    CamRot camRot = new CamRot();

    internal Vector2 dPadValue { get { return dPad.value; } }
    internal Vector2 camRotVelocity { get { return camRot.velocity; } }
    

    internal void UpCamRotFingerId()
    {
        if (camRot.fingerId != -1)
        {
            Touch touch = hInput.TouchByFingerId(camRot.fingerId);
            if (nHelp.isPressed(touch))
            {
                // Velocity is the pixel change since the last frame. When rectUI is rotated by
                // more than 1 degree, velocity is rotated back by that angle.
                camRot.velocity = touch.position - camRot.lastPos;


                float imgAngle = input.rectUI.eulerAngles.z;
                if (Mathf.Abs(imgAngle) > 1)
                    camRot.velocity = nVec2.Rot(camRot.velocity, -imgAngle * Mathf.Deg2Rad);


                camRot.lastPos = touch.position;
                return;
            }
            else
            {
                camRot.fingerId = -1;
                camRot.velocity = Vector2.zero;
            }
        }


        int count = Input.touchCount;
        for (int i = 0; i < count; i++)
        {
            Touch t = Input.touches[i];

            if (t.phase != TouchPhase.Began)
                continue;

            // A touch that just began cannot take camera rotation if a usable item without
            // isCanRotCam already holds that finger.
            if (items.Any((item) => { return item.isUsable && item.fingerId == t.fingerId && !item.isCanRotCam(); }))
                continue;


            // Only a touch over rectUI starts rotation, and the first one found wins.
            if (nHelp.isMouseIntersect(input.rectUI, t.position))
            {
                camRot.fingerId = t.fingerId;
                camRot.lastPos = t.position;
                camRot.velocity = Vector2.zero;
                return;
            }
        }
    }


    
    void SaveItems(XmlElement xml_item)
    {
        // SaveItems and LoadItems differ only in the flag passed to NowSave and in the ApplyPos
        // call. Each item uses the child element named by its GetXmlType.
        nHelp.NowSave(xml_item, true);
        foreach (TouchItem item in items)
        {
            item.SaveLoad(nHelp.Get(xml_item, item.GetXmlType()));
        }
    }

    void LoadItems(XmlElement xml_item)
    {
        nHelp.NowSave(xml_item, false);
        foreach (TouchItem item in items)
        {
            item.SaveLoad(nHelp.Get(xml_item, item.GetXmlType()));
            item.ApplyPos();
        }
    }
    void LoadCustom()
    {
        if (!PlayerPrefs.HasKey("Touchs"))
            return;

        XmlDocument xml = new XmlDocument();
        try
        {
            xml.LoadXml(PlayerPrefs.GetString("Touchs"));
        }catch(Exception e)
        {
            // A parse failure is only logged, and LoadItems still runs on the document.
            Debug.LogError("Touchs.LoadCustomXml fail: " + e);
        }

        LoadItems(nHelp.Get(xml, "items"));
    }

    internal void SaveCustom()
    {
        XmlDocument xml = new XmlDocument();
        SaveItems(nHelp.Get(xml, "items"));
        PlayerPrefs.SetString("Touchs", xml.InnerXml);
    }

    public TextAsset prefsFile;

    internal void LoadDef(bool removeCustom = false)
    {
        if (removeCustom)
            PlayerPrefs.DeleteKey("Touchs");

        // Defaults are looked up under root, in the element named after the inch class, such as
        // inc7.
        LoadItems(nHelp.Get(nHelp.Get(DefXML(), "root"), curInches.ToString()));
    }
    XmlDocument DefXML()
    {
        XmlDocument xml = new XmlDocument();
        try
        {
            xml.LoadXml(prefsFile.text);
        }
        catch (Exception e)
        {
            Debug.LogError("Touchs.LoadDefXML fail: " + e);
        }
        return xml;
    }
}
