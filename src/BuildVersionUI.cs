/*
 * Shows the version check's state on an Image each frame: red when BuildVersion.me is null, blue
 * for an old build, green when the reply arrived and the build is current, and grey while waiting.
 * The text reads like "b 12 m 14".
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildVersionUI : MonoBehaviour
{
    Image img;
    Text txt;

    // Use this for initialization
    void Start()
    {
        img = GetComponent<Image>();
        txt = GetComponentInChildren<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if (BuildVersion.me == null)
        {
            img.color = Color.red;
            txt.text = "null";
        }
        else
        {
            if (BuildVersion.me.isOldVersion())
            {
                img.color = Color.blue;
            }
            else
            {
                if (BuildVersion.me.isRecive())
                {
                    img.color = Color.green;
                }
                else
                {
                    img.color = Color.grey;
                }
            }
            txt.text = "b " + BuildVersion.me.buildVersion + " m " + BuildVersion.me.minVersion;
        }
    }
}
