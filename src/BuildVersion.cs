/*
 * Reads this platform's build number from an XML asset. It then asks a server over UDP for the
 * minimum build number, resending every 3000 until the first reply comes in. The reply decides
 * whether the build is old. An old build initialises Ads, and once loading has finished it shows
 * one update prompt. The answer to that prompt leads to Ads.me.VideoMoney, either right away or
 * when focus returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.Analytics;

public class BuildVersion : MonoBehaviour
{
    public static BuildVersion me;
    public TextAsset buildVersionAsset;
    internal int buildVersion = 0;
    internal int minVersion = 0;
    string platfromString = "Steam";
    float lastAsk;
    ServerUDP waitAnsver;
    bool askAboutUpdate;
    bool isNeedShowVideoMoneyWhenFocusIn;

    void Start()
    {
        // me is set in Start, not in Awake, so readers that run earlier see null.
        me = this;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platfromString = "iOS";
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            platfromString = "Android";
        }
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(buildVersionAsset.text);
            // The number is read from root, then the platform node, then "version", with a default
            // of 0. If parsing fails, buildVersion stays 0.
            buildVersion = nHelp.GetInt(nHelp.Get(nHelp.Get(doc, "root"), platfromString), "version", 0);
        }
        catch (Exception err)
        {
            Debug.LogError("BuildVersion load fail: " + err);
        }
        Debug.Log("buildVersion " + buildVersion);
        waitAnsver = new ServerUDP(0);
    }

    void OnDestroy()
    {
        if (waitAnsver != null)
        {
            waitAnsver.Destroy();
        }
        waitAnsver = null;
    }

    void Update()
    {
        if (waitAnsver != null)
        {
            if (nTime.Ms - lastAsk > 3000f)
            {
                lastAsk = nTime.Ms;
                waitAnsver.SendString(platfromString, 40010);
            }
            List<string> s = waitAnsver.GetNewMessages();
            // A non-null result is taken as the reply, and only its first string is used.
            if (s != null)
            {
                string str = s.First();
                Debug.Log("minVersion: " + str);
                minVersion = nHelp.ToIntFafe(str);

                // After the socket is dropped, isRecive becomes true and isOldVersion stops
                // returning false because it is still waiting.
                waitAnsver.Destroy();
                waitAnsver = null;

                if (Application.platform == RuntimePlatform.Android)
                {
                    Analytics.CustomEvent("Version Android", new Dictionary<string, object> {
                    { "Version", "v" + buildVersion}
                });
                }
                else
                {
                    Analytics.CustomEvent("Version iOS", new Dictionary<string, object> {
                    { "Version", "v" + buildVersion}
                });
                }


                if (minVersion > buildVersion)
                {
                    Ads.me.Init();
                }
            }
        }
        else
        {
            // The prompt waits until Loading.loadingFinish has been set and more than 5000 has
            // passed since then. It is shown at most once, because the flag is set and the
            // component is disabled.
            if (!askAboutUpdate && minVersion > buildVersion && Loading.loadingFinish > 1f && nTime.Ms - Loading.loadingFinish > 5000f)
            {
                askAboutUpdate = true;
                enabled = false;
                AskBoxUI.Show(SplitScreen.GetUserInputByIndex(0), "upMsg", new AskBoxUI.Result(AskResult));
            }
        }
    }

    /// <summary>
    /// The result is false while waiting and in VR mode. It is always true when Platform.isOS is
    /// true. Otherwise it compares builds, so build 12 with minimum 14 counts as old.
    /// </summary>
    internal bool isOldVersion()
    {
        if (waitAnsver != null)
        {
            return false;
        }
        if (nuBase.isVrMode)
        {
            return false;
        }
        if (Platform.isOS())
        {
            return true;
        }
		return buildVersion < minVersion;
    }
    internal bool isRecive()
    {
        return waitAnsver == null;
    }

    void AskResult(AskBoxUI box)
    {
        if (Platform.isAndroid() && box.isYes)
        {
            Application.OpenURL("market://details?id=YOUR_APP_ID");
        }
        else if (Platform.isOS() && box.isYes)
        {
            Application.OpenURL("https://itunes.apple.com/us/app/idYOUR_APP_ID");
        }
        if (box.isYes)
        {
            // When the user chooses Yes, the video is deferred until OnApplicationFocus reports
            // focus again.
            isNeedShowVideoMoneyWhenFocusIn = true;
        }
        else
        {
            Ads.me.VideoMoney();
        }
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            if (isNeedShowVideoMoneyWhenFocusIn)
            {
                isNeedShowVideoMoneyWhenFocusIn = false;
                Ads.me.VideoMoney();
            }
        }
    }
}
