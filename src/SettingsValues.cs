/*
 * Keeps the game's user, sound, render, keyboard and joystick settings as a tree of nested Values
 * groups and Value leaves, and stores the whole tree as one XML string in PlayerPrefs under the
 * key "Settings". The constructor builds every group, runs the base defaults and then Load, so
 * stored values are set last. Each leaf's SetValue parses and normalises its input, and only
 * pushes it to the engine, audio mixer or input objects when it changed. Render.Update, driven
 * from Update each frame, carries out screen and quality changes over several frames through two
 * countdown fields.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DateTime = System.DateTime;
using Object = UnityEngine.Object;

public class SettingsValues : Values
{
    /// <summary>
    /// The single live instance, set first in the constructor because many nested SetValue methods
    /// reach their siblings through SettingsValues.me, for example a slider change calling
    /// me.sound.UpListnerVolume.
    /// </summary>
    public static SettingsValues me;
    internal User user;
    internal Sound sound;
    internal Render render;
    internal Keyboard keyboard;
    internal JoyStickS joystick;
    internal Touches touches;

    internal SettingsValues()
    {
        // Must come before any group is built or defaulted, since ToDef and Load call SetValue
        // methods that dereference me; with it later those calls would hit a null reference.
        me = this;
        user = new User {parent = this};
        render = new Render {parent = this};
        sound = new Sound {parent = this};
        keyboard = new Keyboard {parent = this};
        joystick = new JoyStickS(this);
        touches = new Touches {parent = this};
        // The base ToDef runs before Load, so any value found in storage overrides what ToDef set,
        // and a missing or unreadable store leaves those values in place.
        ToDef(false);
        Load();

        // Language can only be resolved once stored values are read, so the localisation is
        // refreshed here when its manager already exists.
        if (LocalizationManager.me != null)
            LocalizationManager.me.UpCurrent();
    }

    

    /// <summary>
    /// Per-frame hook: lets Render finish delayed display and quality work, then polls the
    /// joysticks.
    /// </summary>
    internal void Update()
    {
        render.Update();
        JoyStick.CaptureAll();
    }

    /// <summary>
    /// Serialises the whole tree under a root element named "Settings" and overwrites the
    /// PlayerPrefs string with its OuterXml; PlayerPrefs itself is not flushed here.
    /// </summary>
    internal void Save()
    {
        var xml = new XmlDocument();
        Save(xml.Add("Settings"));

        // Save The File
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Debug.Log("Remove Save to Disk D! ------------ !!!!");
            xml.Save("d:/gameSaves.xml");
        }

        SetDataString(xml.OuterXml);
    }

    /// <summary>
    /// Reads the PlayerPrefs string and hands its first node to the base Load. An empty or absent
    /// string, or text that does not parse, leaves the current values untouched; any other
    /// exception, such as a first node that is not an element, is logged and swallowed.
    /// </summary>
    private void Load()
    {
        try
        {
            var xml = new XmlDocument();
            string xmlData = GetDataString();
            if (xmlData.Length > 0)
            {
                try
                {
                    xml.LoadXml(xmlData);
                }
                catch
                {
                    // Malformed XML is dropped silently so the defaults already set by the
                    // constructor stay in effect.
                    return;
                }

                XmlNode xmlSettings = xml.FirstChild;
                if (xmlSettings != null)
                    Load((XmlElement) xmlSettings);
            }
        }
        catch (Exception err)
        {
            Debug.LogError("Fail to Load xml " + err);
        }
    }

    /// <summary>
    /// Returns an empty string when the key was never saved, which Load treats as no data.
    /// </summary>
    private string GetDataString()
    {
        string str = string.Empty;
        if (PlayerPrefs.HasKey("Settings"))
        {
            str = PlayerPrefs.GetString("Settings");
        }

        return str;
    }

    private void SetDataString(string str)
    {
        PlayerPrefs.SetString("Settings", str);
    }

    //#################### User
    internal class User : Values
    {
        /// <summary>
        /// Language, on-screen GUI visibility and difficulty, grouped as one XML section.
        /// </summary>
        internal Language language;
        internal ShowGui showGui;
        /// <summary>
        /// Static although created per instance, so each new User replaces the shared one; it
        /// mirrors the static Settings.hardLevel.
        /// </summary>
        internal static HardLevel curHardLevel;

        internal User()
        {
            language = new Language {parent = this};
            showGui = new ShowGui {parent = this};
            curHardLevel = new HardLevel {parent = this};
        }

        internal class Language : Value
        {
            /// <summary>
            /// Filled lazily from LocalizationManager on first use and cached, so languages added
            /// later are not seen.
            /// </summary>
            private string[] Types;

            internal Language()
            {
                strValue = "en"; // DEFAULT
            }

            /// <summary>
            /// Hides the menu row when only one language is available, since there is nothing to
            /// choose.
            /// </summary>
            internal override void Init(MenuButton it)
            {
                InitTypes();
                (it as MenuSettingText).values = Types;
                it.gameObject.SetActive(Types.Length > 1);
            }

            internal override void SetValue(string val)
            {
                if (strValue != val)
                {
                    InitTypes();
                    // An unknown code falls back to the first available language, so strValue
                    // always names a language the manager reported.
                    strValue = Types.ToList().IndexOf(val) == -1 ? Types.First() : val;

                    if (LocalizationManager.me != null)
                        LocalizationManager.me.UpCurrent();
                }
            }

            private void InitTypes()
            {
                if (Types == null)
                    Types = LocalizationManager.me.GetLanguages();
            }
        }

        internal class HardLevel : Value
        {
            internal HardLevel()
            {
                // Starts from whatever Settings.hardLevel holds, so the static game setting and
                // this value agree from construction on.
                strValue = Settings.hardLevel.ToString();
            }

            internal override void Init(MenuButton it)
            {
                (it as MenuSettingText).values = hEnum.GetStringValues<Settings.HardLevel>();
            }

            internal override void SetValue(string val)
            {
                if (strValue != val)
                {
                    // An unparsable name becomes Normal, and strValue is rebuilt from the enum so
                    // it always holds a canonical name.
                    Settings.hardLevel = hEnum.ToEnum(val, Settings.HardLevel.Normal);
                    strValue = Settings.hardLevel.ToString();
                }
            }
        }

        internal class ShowGui : Value
        {
            internal ShowGui()
            {
                strValue = "true";
            }

            /// <summary>
            /// The GUI toggle is only offered off Android and iOS.
            /// </summary>
            internal override void Init(MenuButton it)
            {
                it.gameObject.SetActive(Application.platform != RuntimePlatform.Android &&
                                        Application.platform != RuntimePlatform.IPhonePlayer);
            }

            internal override void SetValue(string setVal)
            {
                // Compares parsed booleans, so "True" and "true" count as no change and nothing is
                // pushed.
                if (strValue.toBoolSafe() != setVal.toBoolSafe())
                {
                    strValue = setVal.toBoolSafe() ? "true" : "false";

                    // Pushes the new visibility to every input instance's minimap and, where one
                    // exists, its race UI.
                    var insts = InputControl.inputs;
                    for (var cou = 0; cou < insts.Count; cou++)
                    {
                        insts[cou].UpMiniMapVisible(strValue.toBoolSafe());
                        var race = insts[cou].ui.race;
                        if (race)
                            race.UpShowGui();
                    }
                }
            }
        }
    }

    //##################### Sound
    internal class Sound : Values
    {
        /// <summary>
        /// The mute switch plus three 0 to 100 volume sliders, each routed to an audio mixer
        /// parameter named in Settings.me.
        /// </summary>
        internal Sound_Enabled enabled;
        internal Sound_Slider total;
        internal Sound_Slider effects;
        internal Sound_Slider music;

        internal Sound()
        {
            enabled = new Sound_Enabled {parent = this};
            // retName overrides the name used for the slider, so each slider's value is stored
            // under its own name.
            total = new Sound_Slider {retName = "Sound_Total", parent = this};
            effects = new Sound_Slider {retName = "Sound_Effects", parent = this};
            music = new Sound_Slider {retName = "Sound_Music", parent = this};
        }

        /// <summary>
        /// Recomputes all three mixer parameters from current values each time any sound setting
        /// changes. Master is silenced only by the enabled switch; effects and music are set to -80
        /// dB whenever MenuEsc.me exists, and get their slider level back the next time this runs
        /// without it.
        /// </summary>
        public void UpListnerVolume()
        {
            var st = Settings.me;
            var audio = st.master.audioMixer;
            audio.SetFloat(st.master.name,
                Db(enabled.GetValue().toBoolSafe() ? total.GetValue().ToFloatSafe()/100f : 0));
            audio.SetFloat(st.effects.name,
                Db(MenuEsc.me == null ? effects.GetValue().ToFloatSafe()/100f : 0));
            audio.SetFloat(st.music.name,
                Db(MenuEsc.me == null ? music.GetValue().ToFloatSafe()/100f : 0));
        }

        /// <summary>
        /// Maps a linear 0..1 level to decibels with a fifth-root curve: 1 gives 0 dB, 0 gives -80
        /// dB, 0.5 gives about -10.4 dB and 0.1 about -29.5 dB, so most of the slider travel sits
        /// near full loudness.
        /// </summary>
        private float Db(float v)
        {
            return (1 - Mathf.Pow(v, 1/5f))*-80;
        }

        internal class Sound_Enabled : Value
        {
            internal Sound_Enabled()
            {
                strValue = "true";
            }

            internal override void SetValue(string setVal)
            {
                if (strValue.toBoolSafe() != setVal.toBoolSafe())
                {
                    // Stored as a canonical "true" or "false" before the mixer is refreshed, since
                    // UpListnerVolume reads it back through GetValue.
                    strValue = setVal.toBoolSafe() ? "true" : "false";
                    SettingsValues.me.sound.UpListnerVolume();
                }
            }
        }

        internal class Sound_Slider : Value
        {
            internal string retName;
            /// <summary>
            /// Held as an int rather than strValue, and reported through GetValue, so saves carry
            /// the number; it starts at full volume.
            /// </summary>
            private int val = 100;

            internal override string GetName()
            {
                return retName;
            }

            internal override string GetValue()
            {
                return val.ToString();
            }

            internal override void SetValue(string setVal)
            {
                // The parsed integer is compared, so "050" and "50" are the same value and do not
                // retrigger the mixer.
                if (val != setVal.ToIntFafe())
                {
                    val = setVal.ToIntFafe();
                    SettingsValues.me.sound.UpListnerVolume();
                }
            }
        }
    }

    internal class Touches : Values
    {
        /// <summary>
        /// Mouse or touch Y inversion, the only setting in this group.
        /// </summary>
        internal InvMouseY invMouseY;

        internal Touches()
        {
            invMouseY = new InvMouseY {parent = this};
        }

        internal class InvMouseY : Value
        {
            /// <summary>
            /// Static, so the flag is shared process-wide and GetValue reports it instead of
            /// strValue.
            /// </summary>
            public static bool isInvert;

            internal InvMouseY()
            {
                strValue = "false";
            }

            internal override string GetValue()
            {
                return isInvert ? "true" : "false";
            }

            internal override void SetValue(string setVal)
            {
                isInvert = setVal.toBoolSafe();
            }
        }
    }

    internal class Render : Values
    {
        /// <summary>
        /// Set on the first Update; FullScrean and ActiveDisplay only apply screen changes once it
        /// is true, so Load at startup does not resize the window.
        /// </summary>
        public bool isInited;
        /// <summary>
        /// Frames left before a display switch is finished with Apply(false); 0 means no switch is
        /// pending.
        /// </summary>
        private int isNeedChangeScreenIndex;
        /// <summary>
        /// Last seen screen size, used to tell SplitScreen when the window size changed.
        /// </summary>
        private int lastScreenW, lastScreenH;
        internal Resolution resolution;
        private FullScrean fullScrean;
        internal ActiveDisplay activeDisplay;
        private Quality quality;
        private VSync vSync;
        private Textures textures;
        private Anisotropic anisotropic;
        private DistanceView distanceView;
        private Animation animation;
        internal Reflection reflection;
        internal SSAO ssao;
        internal ColorCorrection colorCorrection;
        internal DefferedRendering deffered;
        /// <summary>
        /// Frames left before the real quality level is restored; it starts at -1 and only reaches
        /// 0 three Update calls after someone sets it to 3.
        /// </summary>
        private int needSetBackRenderQuality = -1;

        internal Render()
        {
            fullScrean = new FullScrean {parent = this};
            activeDisplay = new ActiveDisplay {parent = this};
            resolution = new Resolution {parent = this};
            quality = new Quality {parent = this};
            vSync = new VSync {parent = this};
            textures = new Textures {parent = this};
            anisotropic = new Anisotropic {parent = this};
            distanceView = new DistanceView {parent = this};
            animation = new Animation {parent = this};
            reflection = new Reflection {parent = this};
            ssao = new SSAO {parent = this};
            colorCorrection = new ColorCorrection {parent = this};
            deffered = new DefferedRendering {parent = this};
        }

        /// <summary>
        /// Reads the native size of the given display, which Apply uses as the full-screen and
        /// windowed target.
        /// </summary>
        private UnityEngine.Resolution GetMaxResolution(int index)
        {
            var ret = new UnityEngine.Resolution();
            if (index < 0 || index >= Display.displays.Length) Debug.LogError("GetMaxResolution index " + index);
            var disp = Display.displays[index];
            ret.width = disp.systemWidth;
            ret.height = disp.systemHeight;
            return ret;
        }

        /// <summary>
        /// Runs every frame. The first call applies the stored screen mode; a pending display
        /// switch is finished after its countdown; size changes are forwarded to SplitScreen; and
        /// the quality level dropped to 0 during a change is restored when its countdown hits zero.
        /// </summary>
        internal void Update()
        {
            if (!isInited)
            {
                isInited = true;
                Apply(false);
            }

            if (isNeedChangeScreenIndex > 0)
            {
                // With 8 set by Apply, this fires on the eighth Update after the switch began and
                // then applies the full-screen choice on the new display.
                if (--isNeedChangeScreenIndex == 0)
                    Apply(false);
            }

            if (lastScreenW != Screen.width || lastScreenH != Screen.height)
            {
                lastScreenW = Screen.width;
                lastScreenH = Screen.height;
                if (SplitScreen.me)
                    SplitScreen.me.UpResolution();
            }

            // Decrements every frame; from -1 it runs further negative and never fires unless
            // Apply or Quality reset it to 3.
            if (--needSetBackRenderQuality == 0)
                quality.SetQualityLevel();
        }

        /// <summary>
        /// Does nothing on iOS and Android. With isChangedCurDisplay and no switch pending it
        /// starts a display switch by shrinking the window and arming an 8-frame countdown;
        /// otherwise it moves between full screen and windowed only when the current mode differs
        /// from the setting. Each resolution change drops quality to level 0 and asks for it back
        /// three frames later.
        /// </summary>
        internal void Apply(bool isChangedCurDisplay = true)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.Android)
                return;

            var actDisp = activeDisplay.DisplayIndex();
            // PlayerPrefs stores the zero-based index, while ActiveDisplay keeps a one-based
            // string and adds 1 when reading this key back.
            PlayerPrefs.SetInt("UnitySelectMonitor", actDisp);

            var maxRes = GetMaxResolution(actDisp);

            if (isChangedCurDisplay && isNeedChangeScreenIndex == 0)
            {
                isNeedChangeScreenIndex = 8;
                // Cleared so the later windowed step uses full native size rather than the reduced
                // 0.75 size.
                fullScrean.wasInFullScreen = false;
                QualitySettings.SetQualityLevel(0);
                needSetBackRenderQuality = 3;
                // Leaves full screen at half size, or nudges a window by one pixel, so the
                // resolution really changes; the later Apply(false) then sets the final mode.
                if (Screen.fullScreen)
                    Screen.SetResolution(Screen.width/2, Screen.height/2, false);
                else
                    Screen.SetResolution(Screen.width - 1, Screen.height - 1, false);
            }
            else
            {
                if (fullScrean.GetValue().toBoolSafe())
                {
                    fullScrean.wasInFullScreen = true;
                    if (!Screen.fullScreen)
                    {
                        QualitySettings.SetQualityLevel(0);
                        needSetBackRenderQuality = 3;
                        Screen.SetResolution(maxRes.width, maxRes.height, true);
                    }
                }
                else
                {
                    if (Screen.fullScreen) // when now full screen
                    {
                        var fsRes = fullScrean.wasInFullScreen ? 0.75f : 1f; // до фулл скрина было большое разрешение?
                        QualitySettings.SetQualityLevel(0);
                        needSetBackRenderQuality = 3;
                        // Example: a 1920x1080 display that was set to full screen by this code
                        // gives a 1440x810 window, otherwise a 1920x1080 one.
                        Screen.SetResolution((int) (maxRes.width*fsRes), (int) (maxRes.height*fsRes), false);
                    }
                }
            }
        }

        internal class Resolution : Value
        {
            /// <summary>
            /// Static render scale in percent shared by all instances; 80 is only the value before
            /// ToDef or Load sets it.
            /// </summary>
            internal static int val = 80;
            /// <summary>
            /// Screen size captured when the setting is built, used as the reference width in
            /// ToDef.
            /// </summary>
            private int defW = Screen.width;
            private int defH = Screen.height;

            /// <summary>
            /// Returns the scale as a fraction, never below 0.1: 80 gives 0.8, and 5 or a negative
            /// value gives 0.1.
            /// </summary>
            internal float GetAlpha()
            {
                var ret = val > 0 ? val/100f : 0;
                return Mathf.Max(0.1f, ret);
            }

            internal override string GetValue()
            {
                return val.ToString();
            }

            internal override void SetValue(string setVal)
            {
                if (val != setVal.ToIntFafe())
                {
                    val = setVal.ToIntFafe();
                    // VR mode always forces full resolution, whatever value was asked for.
                    if (nuBase.isVrMode)
                        val = 100;

                    if (SplitScreen.me != null) SplitScreen.me.UpResolution();
                }
            }

            /// <summary>
            /// Picks a default target width: the startup screen width on desktop and in VR, 1200 on
            /// Android and iOS, 1400 on iOS when memory is not low. A target below the screen width
            /// becomes a percentage, so 1200 on a 2400 wide screen gives "50"; any other case gives
            /// "100".
            /// </summary>
            internal override void ToDef()
            {
                var need = defW;
                if (Platform.isAndroid() || Platform.isOS())
                {
                    need = 1200;
                    if (Platform.isOS() && !Settings.isLowMemory())
                        need = 1400;
                }

                if (nuBase.isVrMode)
                    need = defW;

                if (need < defW)
                {
                    var alp = (float) need/defW*100;
                    SetValue(((int) alp).ToString());
                }
                else
                    SetValue("100");
            }
        }

        public class FullScrean : Value
        {
            /// <summary>
            /// Records that this code put the game into full screen, which makes a later return to
            /// windowed use 75 percent of the display size.
            /// </summary>
            internal bool wasInFullScreen;

            internal FullScrean()
            {
                strValue = "true";
            }

            internal override void ToDef()
            {
                SetValue("true");
            }

            /// <summary>
            /// The full-screen switch is hidden on iOS only.
            /// </summary>
            internal override void Init(MenuButton it)
            {
                it.gameObject.SetActive(Application.platform != RuntimePlatform.IPhonePlayer);
            }

            internal override void SetValue(string setVal)
            {
                if (strValue.toBoolSafe() != setVal.toBoolSafe())
                {
                    strValue = setVal.toBoolSafe() ? "true" : "false";
                    // Apply(false) means no display switch, so only the full-screen or windowed
                    // state is changed.
                    if (SettingsValues.me.render.isInited) SettingsValues.me.render.Apply(false);
                }
            }
        }

        public class ActiveDisplay : Value
        {
            internal ActiveDisplay()
            {
                // The stored zero-based index is turned into a one-based string; anything outside
                // 1 to 8 falls back to "1".
                if (PlayerPrefs.HasKey("UnitySelectMonitor"))
                {
                    var disp = PlayerPrefs.GetInt("UnitySelectMonitor") + 1;
                    strValue = disp > 0 && disp <= 8 ? disp.ToString() : "1";
                }
                else strValue = "1";
            }

            internal override void ToDef()
            {
                SetValue("1");
            }

            /// <summary>
            /// Offers one entry per connected display, numbered from 1, and hides the row when only
            /// one display exists.
            /// </summary>
            internal override void Init(MenuButton it)
            {
                var tl = new List<string>();
                for (var i = 0; i < Display.displays.Length; i++)
                {
                    var disp = Display.displays[i];
                    tl.Add((i + 1).ToString());
                }
                (it as MenuSettingText).values = tl.ToArray();
                it.SetActive(Display.displays.Length > 1);
            }

            internal override void SetValue(string setVal)
            {
                if (strValue != setVal)
                {
                    strValue = setVal;
                    var disp = DisplayIndex();
                    if (disp != -1)
                    {
                        if (disp < -1 || disp > Display.displays.Count())
                        {
                            strValue = "1";
                        }
                    }
                    // Apply with its default argument starts the multi-frame display switch,
                    // unless one is already pending.
                    if (SettingsValues.me.render.isInited) SettingsValues.me.render.Apply();
                }
            }

            /// <summary>
            /// Converts the one-based string to a zero-based index clamped to the connected
            /// displays: "0" gives 0, and "5" with two displays gives 1.
            /// </summary>
            internal int DisplayIndex()
            {
                var disp = (strValue.ToIntFafe() - 1);
                if (disp < 0) return 0;
                if (disp >= Display.displays.Length) return Display.displays.Length - 1;
                return disp;
            }
        }

        public class Quality : Value
        {
            /// <summary>
            /// The first four members line up with the project's quality levels 0 to 3, since
            /// SetQualityLevel passes the enum value as the level index; Unknown is never offered.
            /// </summary>
            internal enum Types
            {
                Fast,
                Good,
                Beautiful,
                Fantastic,
                Unknown
            }

            /// <summary>
            /// Set nowhere in the shown code.
            /// </summary>
            private bool lockCustom;
            private List<string> TypeStr = new List<string>{};
            private Types type = Types.Good;
            /// <summary>
            /// Forces the next SetValue to apply even when the level is unchanged; ToDef sets it so
            /// defaults are always pushed to every sub-setting.
            /// </summary>
            private bool firstTime = true;

            internal Quality()
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.Android)
                    type = Types.Fast;

                // Only Fast through Fantastic are listed, so Unknown can never be chosen from the
                // menu or parsed back.
                for (var q = 0; q <= 3; q++)
                    TypeStr.Add(((Types) q).ToString());
            }

            internal override void Init(MenuButton it)
            {
                var txt = (it as MenuSettingText);
                txt.values = TypeStr.ToArray();
            }

            /// <summary>
            /// Defaults are Beautiful on iOS devices judged fast and Fast on the rest, Fast on
            /// Android, and Good elsewhere.
            /// </summary>
            internal override void ToDef()
            {
                firstTime = true;
                if (Platform.isOS())
                    SetValue(Help_Settings_iOS.isFastDevice() ? Types.Beautiful.ToString() : Types.Fast.ToString());
                else if (Platform.isAndroid())
                    SetValue(Types.Fast.ToString());
                else SetValue(Types.Good.ToString());
            }

            internal override string GetValue()
            {
                return type.ToString();
            }

            internal override void SetValue(string setVal)
            {
                // Unknown names fall back to Good.
                var val = (Types) (TypeStr.IndexOf(setVal) == -1 ? (int) Types.Good : TypeStr.IndexOf(setVal));

                if (type != val || firstTime)
                {
                    type = val;
                    firstTime = false;
                    // Drops to level 0 and lets Render.Update restore the real level three frames
                    // later, while each dependent setting is first set to match the chosen preset.
                    QualitySettings.SetQualityLevel(0);
                    SettingsValues.me.render.needSetBackRenderQuality = 3;
                    // vSync and textures are checked for null because they may not yet be assigned
                    // while the Render constructor is still running.
                    if (SettingsValues.me.render.vSync != null) SettingsValues.me.render.vSync.UpQulity(type);
                    if (SettingsValues.me.render.textures != null) SettingsValues.me.render.textures.UpQulity(type);
                    SettingsValues.me.render.anisotropic.UpQulity(type);
                    SettingsValues.me.render.distanceView.UpQulity(type);
                    SettingsValues.me.render.animation.UpQulity(type);
                    SettingsValues.me.render.reflection.UpQulity(type);
                    SettingsValues.me.render.ssao.UpQulity(type);
                    SettingsValues.me.render.colorCorrection.UpQulity(type);
                }
            }

            /// <summary>
            /// Returns true, so each dependent setting applies its change to the engine as soon as
            /// it is set.
            /// </summary>
            internal bool ToCustom()
            {
                return true;
            }

            /// <summary>
            /// Switching the engine quality level replaces per-level values such as anisotropic
            /// filtering, LOD bias and blend weights, so the user's own values are written again
            /// right after it.
            /// </summary>
            public void SetQualityLevel()
            {
                QualitySettings.SetQualityLevel((int) type);
                if (SettingsValues.me.render.vSync != null) SettingsValues.me.render.vSync.ApplyQuality();
                if (SettingsValues.me.render.textures != null) SettingsValues.me.render.textures.ApplyQuality();
                SettingsValues.me.render.anisotropic.ApplyQuality();
                SettingsValues.me.render.distanceView.ApplyQuality();
                SettingsValues.me.render.animation.ApplyQuality();
            }
        }

        internal class VSync : Value
        {
            internal VSync()
            {
                strValue = "false"; // DEFAULT
            }

            internal override void Init(MenuButton it)
            {
                var act = Application.platform != RuntimePlatform.Android &&
                          Application.platform != RuntimePlatform.IPhonePlayer &&
                          Application.platform != RuntimePlatform.WebGLPlayer;
                // ЛишьБы был Один вкл/выкл
                act = false; // ЛишьБы был Один вкл/выкл
                it.gameObject.SetActive(act);
            }

            internal override void SetValue(string setVal)
            {
                if (strValue.toBoolSafe() != setVal.toBoolSafe())
                {
                    strValue = setVal.toBoolSafe() ? "true" : "false";
                    if (SettingsValues.me.render.quality.ToCustom())
                        ApplyQuality();
                }
            }

            internal void ApplyQuality()
            {
            }

            /// <summary>
            /// Any quality preset turns VSync off, whichever level is chosen.
            /// </summary>
            internal void UpQulity(Quality.Types qulity)
            {
                SetValue("false");
            }
        }

        public class Textures : Value
        {
            /// <summary>
            /// Index 0 is full size and index 1 half size; ApplyQuality uses that index as the
            /// texture mip limit.
            /// </summary>
            static string[] sizes = new[] {"Full Size", "Half Size"};

            internal Textures()
            {
                strValue = Settings.isLowMemory() ? sizes.Last() : sizes.First(); // DEFAULT
            }

            internal override void Init(MenuButton it)
            {
                (it as MenuSettingText).values = sizes;
                // The texture choice is only shown on iPhone devices that are not low on memory.
                it.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer &&
                                        !Settings.isLowMemory());
            }

            internal override void SetValue(string val)
            {
                // Unknown names become full size, and low-memory devices are always forced to half
                // size.
                val = sizes.ToList().IndexOf(val) == -1 ? sizes.First() : val;
                if (Settings.isLowMemory())
                    val = sizes.Last(); // iphone4 only half size textures

                if (strValue != val)
                {
                    strValue = val;
                    if (SettingsValues.me.render.quality.ToCustom()) ApplyQuality();
                }
            }

            internal override void ToDef()
            {
                strValue = Settings.isLowMemory() ? sizes.Last() : sizes.First(); // DEFAULT
                ApplyQuality();
            }

            /// <summary>
            /// Only acts on iPhone: full size sets masterTextureLimit 0 and half size sets 1, which
            /// makes textures load at half resolution.
            /// </summary>
            internal void ApplyQuality()
            {
                if (Application.platform != RuntimePlatform.IPhonePlayer) return;
                var ind = sizes.ToList().IndexOf(strValue);
                QualitySettings.masterTextureLimit = ind < 0 || ind > 1 ? 0 : ind;
            }

            public void UpQulity(Quality.Types qulity)
            {
                if (Settings.isLowMemory()) SetValue(sizes.Last());
            }
        }

        public class Anisotropic : Value
        {
            /// <summary>
            /// The index is cast to AnisotropicFiltering, so the order must stay Disable, Enable,
            /// ForceEnable: "ByTexture" maps to Enable and "ForceOn" to ForceEnable.
            /// </summary>
            static string[] Types = new[] {"Disable", "ByTexture", "ForceOn"};

            internal Anisotropic()
            {
                strValue = Types[1];
            }

            internal override void Init(MenuButton it)
            {
                (it as MenuSettingText).values = Types;
            }

            internal override void SetValue(string val)
            {
                if (strValue != val)
                {
                    // An unknown name is stored as "ByTexture", the middle option.
                    strValue = Types.ToList().IndexOf(val) == -1 ? Types[1] : val;
                    if (SettingsValues.me.render.quality.ToCustom()) ApplyQuality();
                }
            }

            internal void ApplyQuality()
            {
                QualitySettings.anisotropicFiltering = (AnisotropicFiltering) Types.ToList().IndexOf(strValue);
            }

            /// <summary>
            /// Fast disables anisotropic filtering, Fantastic forces it on, and Good or Beautiful
            /// leave it per texture.
            /// </summary>
            public void UpQulity(Quality.Types qulity)
            {
                if (qulity == Quality.Types.Fast)
                    SetValue(Types.First());
                else if (qulity == Quality.Types.Fantastic)
                    SetValue(Types.Last());
                else
                    SetValue(Types[1]);
            }
        }

        internal class DistanceView : Value
        {
            /// <summary>
            /// View distance in percent, 0 to 100 from the presets; 30 is only the value before
            /// defaults or Load.
            /// </summary>
            private int val = 30;

            /// <summary>
            /// Returns the percentage as a fraction, with 0 for anything not positive and no upper
            /// clamp.
            /// </summary>
            internal float GetAlpha()
            {
                return val > 0 ? val/100f : 0;
            }

            internal override string GetValue()
            {
                return val.ToString();
            }

            internal override void SetValue(string setVal)
            {
                if (val != setVal.ToIntFafe())
                {
                    val = setVal.ToIntFafe();
                    if (SettingsValues.me.render.quality.ToCustom())
                        ApplyQuality();
                }
            }

            /// <summary>
            /// The preset index over 3 gives a percentage: Fast 0, Good 33, Beautiful 66, Fantastic
            /// 100, since each value is truncated.
            /// </summary>
            public void UpQulity(Quality.Types qulity)
            {
                var alp = (int) qulity/3f;
                SetValue(((int) (alp*100)).ToString());
            }

            /// <summary>
            /// LOD bias runs from 2 at 0 percent to 4 at 100 percent, so 33 gives 2.66. Only when
            /// the bias really changes are all DistanceView components in the scene told to
            /// refresh.
            /// </summary>
            internal void ApplyQuality()
            {
                var need = 2 + GetAlpha()*2;
                if (QualitySettings.lodBias != need)
                {
                    QualitySettings.lodBias = need;
                    // global:: selects the scene component type, not this nested setting class of
                    // the same name.
                    var objs = Object.FindObjectsOfType<global::DistanceView>();
                    for (var i = 0; i < objs.Length; i++)
                        objs[i].UpLoadBias();
                }
            }
        }

        public class Animation : Value
        {
            static string[] Types = new[] {"Low", "Normal"};

            internal Animation()
            {
                strValue = Types.Last(); // DEFAULT
            }

            internal override void Init(MenuButton it)
            {
                (it as MenuSettingText).values = Types;
            }

            internal override void SetValue(string val)
            {
                if (strValue != val)
                {
                    strValue = Types.ToList().IndexOf(val) == -1 ? Types.Last() : val;
                    if (SettingsValues.me.render.quality.ToCustom()) ApplyQuality();
                }
            }

            internal void ApplyQuality()
            {
                // The index picks the BlendWeights value of the same place (1, 2, 4), so "Low" gives
                // OneBone and "Normal" TwoBones, and they must stay in this order.
                QualitySettings.blendWeights = (BlendWeights) (1 << Types.ToList().IndexOf(strValue));
            }

            /// <summary>
            /// Only the Fast preset picks the single-bone option.
            /// </summary>
            public void UpQulity(Quality.Types qulity)
            {
                if (qulity == Quality.Types.Fast)
                    SetValue(Types.First());
                else
                    SetValue(Types.Last());
            }

            /// <summary>
            /// Only Android and iOS get a different default; elsewhere the current value is kept.
            /// </summary>
            internal override void ToDef()
            {
                if (Platform.isAndroid() || Platform.isOS())
                    SetValue(Types.First());
            }
        }


        /// <summary>
        /// Water reflection switch, hidden from the menu and driven only by presets or stored data.
        /// </summary>
        internal class Reflection : Value
        {
            internal Reflection()
            {
                strValue = "true"; // DEFAULT
            }

            internal override void Init(MenuButton it)
            {
                it.gameObject.SetActive(false);
            }

            internal override void SetValue(string setVal)
            {
                if (strValue.toBoolSafe() != setVal.toBoolSafe())
                {
                    strValue = setVal.toBoolSafe() ? "true" : "false";
                    if (SettingsValues.me.render.quality.ToCustom()) ApplyQuality();
                }
            }

            internal void ApplyQuality()
            {
                if (WaterSettings.me != null)
                    WaterSettings.me.UpQuality();
            }

            /// <summary>
            /// On for Beautiful and Fantastic, off for Fast and Good.
            /// </summary>
            public void UpQulity(Quality.Types qulity)
            {
                SetValue((int) qulity > 1 ? "true" : "false");
            }
        }


        public class SSAO : Value
        {
            /// <summary>
            /// The order matters: index 0 means disabled and GetSamples uses index minus one as the
            /// sample level.
            /// </summary>
            static string[] Types = new[] {"Off", "Low", "Medium", "High"};

            internal SSAO()
            {
                // Mobile starts with ambient occlusion off, desktop at Medium.
                if (Platform.isAndroid() || Platform.isOS()) strValue = Types.First();
                else strValue = "Medium";
            }

            internal override void Init(MenuButton it)
            {
                (it as MenuSettingText).values = Types;
            }

            internal override void SetValue(string val)
            {
                if (strValue != val)
                {
                    // Unknown names become Medium, and SplitScreen is refreshed because the camera
                    // effects depend on this value.
                    strValue = Types.ToList().IndexOf(val) == -1 ? "Medium" : val;
                    if (SplitScreen.me)
                        SplitScreen.me.UpResolution();
                }
            }

            /// <summary>
            /// Always Off on Android and iOS; elsewhere the preset index picks the level directly:
            /// Fast Off, Good Low, Beautiful Medium, Fantastic High.
            /// </summary>
            public void UpQulity(Quality.Types qulity)
            {
                if (Platform.isAndroid() || Platform.isOS()) SetValue(Types.First()); // Off
                else
                {
                    int ind = (int) qulity;
                    // Clamps an index past the list, such as Unknown's 4, to the last entry High.
                    if (ind >= Types.Length)
                        ind = Types.Length - 1;
                    SetValue(Types[ind]);
                }
            }

            internal bool isEnabled()
            {
                // True for Low, Medium and High, and false for Off or a value not in the list.
                return Types.ToList().IndexOf(strValue) > 0;
            }

            /// <summary>
            /// Converts the level to the effect's sample enum: Low gives 0, Medium 1, High 2, and
            /// Off also gives 0, so callers check isEnabled first.
            /// </summary>
            internal UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples GetSamples()
            {
                var ind = Types.ToList().IndexOf(strValue) - 1;
                if (ind < 0) ind = 0;
                return (UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples) ind;
            }
        }

        public class ColorCorrection : Value
        {
            internal enum Types
            {
                Off,
                Medium,
                High
            }

            /// <summary>
            /// Names of Off, Medium and High in enum order, so a list index converts straight to
            /// the enum.
            /// </summary>
            private List<string> TypeStr = new List<string>{};
            private Types type = Types.High;

            internal ColorCorrection()
            {
                for (var q = 0; q <= 2; q++)
                    TypeStr.Add(((Types) q).ToString());
            }

            internal override void Init(MenuButton it)
            {
                var txt = (it as MenuSettingText);
                txt.values = TypeStr.ToArray();
            }

            internal override string GetValue()
            {
                return type.ToString();
            }

            internal override void SetValue(string setVal)
            {
                // Unknown names fall back to High.
                var val = (Types) (TypeStr.IndexOf(setVal) == -1 ? (int) Types.High : TypeStr.IndexOf(setVal));

                if (type != val)
                {
                    type = val;
                    if (SplitScreen.me)
                        SplitScreen.me.UpResolution();
                }
            }

            /// <summary>
            /// Only Android and iOS switch to Medium; desktop keeps the current value.
            /// </summary>
            internal override void ToDef()
            {
                if (Platform.isAndroid() || Platform.isOS())
                    SetValue(Types.Medium.ToString());
            }

            /// <summary>
            /// Fast turns correction off, Good picks Medium, Beautiful and Fantastic pick High.
            /// </summary>
            public void UpQulity(Quality.Types qulity)
            {
                if (qulity == Quality.Types.Fast) SetValue(Types.Off.ToString());
                else if (qulity == Quality.Types.Good) SetValue(Types.Medium.ToString());
                else SetValue(Types.High.ToString());
            }

            internal Types CurType()
            {
                return type;
            }
        }

        internal class DefferedRendering : Value
        {
            public DefferedRendering()
            {
            }

            internal override void Init(MenuButton it)
            {
                // Most iPhone devices show graphical corruption when Realtime 'Deffered' Shadom Cascades is used.
                it.gameObject.SetActive(!Platform.isOS());
            }

            /// <summary>
            /// The value lives in the static Settings.isDefferedRendering, not in strValue, so it
            /// is shared and read from there.
            /// </summary>
            internal override string GetValue()
            {
                return Settings.isDefferedRendering ? "true" : "false";
            }

            internal override void SetValue(string setVal)
            {
                if (Settings.isDefferedRendering != setVal.toBoolSafe())
                {
                    Settings.isDefferedRendering = setVal.toBoolSafe();

                    // resize to restore resging system
                    if (SplitScreen.me)
                        SplitScreen.me.UpResolution();
                }
            }

            /// <summary>
            /// On mobile the static flag is cleared directly, without the SplitScreen refresh that
            /// SetValue performs.
            /// </summary>
            internal override void ToDef()
            {
                if (Platform.isOS() || Platform.isAndroid())
                    Settings.isDefferedRendering = false;
            }
        }
    }

    //########################### KeyBoard
    internal class Keyboard : Values
    {
        /// <summary>
        /// One binding per InputControl.But below Whatch, so Whatch itself gets no key.
        /// </summary>
        private List<But> buttons = new List<But>();

        internal Keyboard()
        {
            for (var i = 0; i < (int) InputControl.But.Whatch; i++)
                buttons.Add(new But((InputControl.But) i, this));
        }

        /// <summary>
        /// Linear search by action; returns KeyCode.None for an action with no binding, such as
        /// Whatch.
        /// </summary>
        public KeyCode GetCode(InputControl.But but)
        {
            for (var i = 0; i < buttons.Count; i++)
                if (buttons[i].but == but) return buttons[i].curKeyCode;
            return KeyCode.None;
        }

        internal class But : Value
        {
            internal InputControl.But but;
            internal KeyCode curKeyCode = KeyCode.None;

            internal But(InputControl.But setBut, Values setParent)
            {
                parent = setParent;
                but = setBut;
                // Starts from InputControl's default key for this action.
                curKeyCode = InputControl.DefKey(but);
            }

            internal override void ToDef()
            {
                SetValue(InputControl.DefKey(but).ToString());
            }

            internal override string GetValue()
            {
                return curKeyCode.ToString();
            }

            internal override string GetName()
            {
                return but.ToString();
            }

            /// <summary>
            /// A name that does not parse, or parses to None, is ignored, so a binding can never be
            /// cleared; a real change is pushed to every input instance.
            /// </summary>
            internal override void SetValue(string setVal)
            {
                var val = hEnum.ToEnum(setVal, KeyCode.None);

                if (curKeyCode != val && val != KeyCode.None)
                {
                    curKeyCode = val;
                    var insts = InputControl.inputs;
                    for (var cou = 0; cou < insts.Count; cou++)
                        insts[cou].SetButKeyCode(but, curKeyCode);
                }
            }
        }
    }

    //########################### JoyStick =D
    internal class JoyStickS : Values
    {
        /// <summary>
        /// Written into the joystick section on Save; Load ignores any section with another number,
        /// so old stored layouts give way to the defaults.
        /// </summary>
        private const int curVersion = 2;
        private List<But> buttons = new List<But>();

        internal JoyStickS(Values setParent)
        {
            parent = setParent;
            for (var i = 0; i < (int) InputControl.But.Whatch; i++)
                buttons.Add(new But((InputControl.But) i, this));
        }

        /// <summary>
        /// Finds this action's binding and parses its stored name as a joystick button, with
        /// Unknown when it does not parse.
        /// </summary>
        public JoyStick.But GetJoyBut(InputControl.But but)
        {
            var ret =
                buttons.Where(button => button.but == but).Select(button => button.GetValue()).FirstOrDefault();
            return hEnum.ToEnum(ret, JoyStick.But.Unknown);
        }


        internal override void Save(XmlElement xml)
        {
            xml.SetInt("version", curVersion);
            base.Save(xml);
        }

        internal override void Load(XmlElement xml)
        {
            // A missing version reads as 0, which also fails the check and keeps the defaults.
            if (xml.GetInt("version", 0) == curVersion)
                base.Load(xml);
        }

        internal class But : Value
        {
            internal InputControl.But but;

            internal But(InputControl.But setBut, Values setParent)
            {
                parent = setParent;
                but = setBut;
                // Default mapping from InputControl for joystick 0, kept as its enum name.
                strValue = InputControl.DefJoy(but, 0).ToString();
            }

            internal override void ToDef()
            {
                SetValue(InputControl.DefJoy(but, 0).ToString());
            }

            internal override string GetName()
            {
                return but.ToString();
            }

            internal override void SetValue(string setVal)
            {
                var val = hEnum.ToEnum(setVal, JoyStick.But.Unknown);

                // The raw string is compared, not the parsed button, and names that parse to
                // Unknown are rejected; a real change is mapped on every joystick instance.
                if (strValue != setVal && val != JoyStick.But.Unknown)
                {
                    strValue = setVal;
                    var insts = JoyStick.instances;
                    for (var cou = 0; cou < insts.Count; cou++)
                        insts[cou].MapButton(but, val);
                }
            }

            /// <summary>
            /// Parses the same stored name as a KeyCode, giving KeyCode.None when it is not a key
            /// name.
            /// </summary>
            internal KeyCode GetKeyCode()
            {
                return hEnum.ToEnum(strValue, KeyCode.None);
            }
        }
    }
}
