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
    /// Binds each widget of the settings page to the setting it is named after.
    /// </summary>
    void BindSettings()
    {
        throw new System.NotImplementedException("MenuEsc settings page: bind each widget through SettingsValues.me.FindValue, value.Init and its shown value; on change value.SetValue and SettingsValues.me.Save()");
    }
}
