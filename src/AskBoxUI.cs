/*
 * Shows a yes/cancel prompt: Show clones a prefab under the input's UI rectangle, sets the message
 * and callback, activates it and focuses the first button. Yes or Cansel sets its flag, passes the
 * box to the callback, then destroys it. createdCount tracks live boxes.
 */
using UnityEngine;

public class AskBoxUI : MonoBehaviour
{
    public delegate void Result(AskBoxUI menu);

    internal static int createdCount = 0;

    public Localize msg;
    public MenuButton firstBut;

    internal bool isYes = false;
    internal bool isCansel = false;
    Result result;

    void Awake()
    {
        // Awake runs during Instantiate, so the clone stays hidden until Show has finished setting
        // it up.
        gameObject.SetActive(false);
        createdCount++;
        hCursor.CheckState();

    }
    void OnDestroy()
    {
        result = null;
        msg = null;
        createdCount--;
        hCursor.CheckState();
    }

    internal static void Show(InputControl input, string msgTxt, Result setCallBack)
    {
        AskBoxUI box = Instantiate(Nuligine.me.ui.askBoxUI);
        box.result = setCallBack;
        box.transform.SetParent(input.rectUI);
        box.msg.text = msgTxt;
        box.gameObject.SetActive(true);
        box.firstBut.MakeActive(false);
    }

    public void Yes()
    {
        isYes = true;
        // The callback reads isYes or isCansel here, before Destroy removes the box.
        result(this);

        Destroy(gameObject);
    }

    public void Cansel()
    {
        isCansel = true;
        result(this);

        Destroy(gameObject);
    }
}
