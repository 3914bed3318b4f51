using UnityEngine;

/// <summary>
/// The escape menu, made from Nuligine's prefab on the first player's interface while it is open.
/// Its pages are children shown one at a time: 0 the main page, 1 the settings, 2 the money page.
/// </summary>
public class MenuEsc : MonoBehaviour
{
    /// <summary>
    /// The open menu; null while it is closed.
    /// </summary>
    static internal MenuEsc me;

    internal const int pageSettings = 1;
    internal const int pageMoney = 2;

    public GameObject[] pages;

    static internal void Open(int page)
    {
        if (!me)
        {
            me = Instantiate(Nuligine.me.ui.menuEsc);
            InputControl input = SplitScreen.GetUserInputByIndex(0);
            if (input)
                me.transform.SetParent(input.rectUI);
            UpState();
        }
        me.ShowPage(page);
    }

    static internal void Close()
    {
        if (!me)
            return;
        Destroy(me.gameObject);
        me = null;
        UpState();
    }

    /// <summary>
    /// Opens the menu on its money page.
    /// </summary>
    static internal void AddMoney(int page)
    {
        Open(page);
    }

    static void UpState()
    {
        hCursor.CheckState();
        if (SettingsValues.me != null)
            SettingsValues.me.sound.UpListnerVolume();
    }

    void OnDestroy()
    {
        if (me == this)
        {
            me = null;
            UpState();
        }
    }

    public void ShowPage(int page)
    {
        for (int i = 0; i < pages.Length; i++)
            pages[i].SetActive(i == page);
        if (page == pageSettings)
            BindSettings();
    }

    /// <summary>
    /// The money page's button.
    /// </summary>
    public void VideoMoney()
    {
        Ads.me.VideoMoney();
    }

    /// <summary>
    /// A key binding pressed on the settings page: the next key pressed becomes its value.
    /// </summary>
    MenuSettingText waitKey;

    /// <summary>
    /// Binds each widget of the settings page to the setting it is named after: Init, its shown
    /// value, and on a change SetValue and Save. A key binding (a text without values) waits for
    /// the next key when pressed.
    /// </summary>
    void BindSettings()
    {
        MenuButton[] widgets = pages[pageSettings].GetComponentsInChildren<MenuButton>(true);
        for (int i = 0; i < widgets.Length; i++)
        {
            MenuButton it = widgets[i];
            Values.Value value = SettingsValues.me.FindValue(it);
            if (value == null)
                continue;
            value.Init(it);
            it.onChange = Changed;
            MenuSettingText txt = it as MenuSettingText;
            if (txt && txt.values.Length == 0)
                it.onClick.AddListener(() => waitKey = txt);
        }
        ShowValues();
    }

    /// <summary>
    /// Every widget shows its setting's value: a setting may take another value than asked (an
    /// unknown one falls back) and move others with it (quality sets the render options).
    /// </summary>
    void ShowValues()
    {
        MenuButton[] widgets = pages[pageSettings].GetComponentsInChildren<MenuButton>(true);
        for (int i = 0; i < widgets.Length; i++)
        {
            Values.Value value = SettingsValues.me.FindValue(widgets[i]);
            if (value != null)
                Show(widgets[i], value.GetValue());
        }
    }

    static void Show(MenuButton it, string val)
    {
        if (it is MenuSettingText)
            ((MenuSettingText)it).SetValue(val);
        else if (it is MenuSettingBool)
            ((MenuSettingBool)it).SetBool(val.toBoolSafe());
        else if (it is MenuSliderOver)
            ((MenuSliderOver)it).SetValue(val);
    }

    void Changed(MenuButton it)
    {
        string val = string.Empty;
        if (it is MenuSettingText)
            val = ((MenuSettingText)it).GetValue();
        else if (it is MenuSettingBool)
            val = ((MenuSettingBool)it).GetBool() ? "true" : "false";
        else if (it is MenuSliderOver)
            val = ((int)Mathf.Round(((MenuSliderOver)it).GetCur())).ToString();
        SettingsValues.me.FindValue(it).SetValue(val);
        SettingsValues.me.Save();
        ShowValues();
    }

    void Update()
    {
        if (!waitKey)
            return;
        foreach (KeyCode key in hEnum.GetValues<KeyCode>())
            if (key < KeyCode.Mouse0 && Input.GetKeyDown(key))
            {
                waitKey.SetValue(key.ToString());
                Changed(waitKey);
                waitKey = null;
                return;
            }
    }
}
