/*
 * Runs up to four split-screen viewports from one scene-wide instance reached through the static
 * me. Init builds four Items and sets the count to one. Each count change, and each screen resize
 * seen by Update, goes through UpResolution. That enables the first count items, lays out their
 * images with Align, and then resizes each item's render texture and camera effects. An item
 * builds its input object, canvas, camera and player the first time it is enabled and keeps them
 * afterwards. Update also switches each camera between rendering to its texture and rendering
 * straight to the screen, following Settings.isUseSecondCamera.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplitScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this instance; every
    /// static helper reads through it.
    /// </summary>
    static internal SplitScreen me;
    /// <summary>
    /// Camera whose ColorCorrectionLookup arrays are copied onto each active item's camera; change
    /// it through SetCameraSettingFrom so the copy happens.
    /// </summary>
    static internal Camera camSettingFrom;
    public GameObject SplitScreenUI;

    /// <summary>
    /// Always four slots, matching Align.splits; entries stay null until Init, and only the first
    /// count are enabled.
    /// </summary>
    Item[] items = new Item[4];
    /// <summary>
    /// Zero means Init has not run yet; both Init and UpResolution test for it.
    /// </summary>
    int _count;
    /// <summary>
    /// Last screen size seen by Update; both start at zero, so the first Update always runs a
    /// layout pass.
    /// </summary>
    int w, h;
    /// <summary>
    /// Global transform given to every item's camera parent; Awake resets it when its scale
    /// magnitude is below 0.1, as when it was never set.
    /// </summary>
    static internal nNode.mTr defCamTr;

    Camera mainCamera;

    /// <summary>
    /// Setting runs a layout pass only when the value actually changes.
    /// </summary>
    internal int count
    {
        get { return _count; }
        set { SetSplitCount(value);}
    }
    void Awake()
    {
        if (defCamTr.scale.magnitude < 0.1f)
            defCamTr.Reset();

        me = this;
        // Cached before any item clones a camera, because the clones are untagged and Camera.main
        // would no longer find them; Update switches this camera with the second-camera setting.
        mainCamera = Camera.main;
    }

    void OnDestroy()
    {
        if (me == this)
            me = null;
    }

    internal void Init()
    {
        // Once SetSplitCount(1) has run, _count is nonzero, so repeat calls do nothing.
        if (_count != 0)
            return;

        for (int a = 0; a < items.Length; a++)
            items[a] = new Item(a);

        // Must follow item creation: UpResolution enables item 0, which builds its input, UI and
        // camera.
        SetSplitCount(1);
    }

    void Update()
    {
        if (w != Screen.width || h != Screen.height)
        {
            w = Screen.width;
            h = Screen.height;
            UpResolution();
        }

        // Loops to count, not items.Length, so disabled items get no per-frame work.
        for (int a = 0; a < count; a++)
            items[a].Update();

        mainCamera.gameObject.SetActive(Settings.isUseSecondCamera);
    }

    void SetSplitCount(int c)
    {
        if (_count == c)
            return;

        _count = c;
        UpResolution();
    }

    internal void UpResolution()
    {  
        // Before Init the items are null, so there is nothing to lay out.
        if (_count <= 0)
            return;

        Align align = new Align(Screen.width, Screen.height);

        for (int a = 0; a < items.Length; a++)
        {
            // Must come before img is read: the first enable of an item is what creates its UI and
            // image.
            items[a].SetEnable(a < _count);
            // Slots whose item never built a UI stay null, and Align.Do skips them when setting
            // visibility.
            align.splits[a] = items[a].img ? (items[a].img.GetComponent<RectTransform>()) : null;
        }

        align.Do(_count);

        // Runs after Align.Do, because each texture size comes from its image's sizeDelta.
        for (int a = 0; a < count; a++)
            items[a].UpResolution();
    }

    static public void SetCameraSettingFrom(Camera setCamSettingFrom)
    {
        if (camSettingFrom != setCamSettingFrom)
        {
            camSettingFrom = setCamSettingFrom;
            // The loop also stops at once when no instance exists, so the static field can still
            // be set before the component wakes.
            for (int a = 0; me && a < me.count; a++)
                me.items[a].UpCamSettingFrom();
        }
    }

    public Item ItemAt(int i)
    {
        return items[i];
    }

    /// <summary>
    /// The index counts only used items (image active in the hierarchy), not slot numbers: with
    /// slots 0 and 2 used, index 1 returns slot 2's input. Returns null when fewer items are used,
    /// and expects me to be set.
    /// </summary>
    public static InputControl GetUserInputByIndex(int index)
    {
        int index2 = 0;

        for (int a = 0; a < me.items.Length; a++)
        {
            SplitScreen.Item item = me.items[a];
            if (item.isUsed())
            {
                if (index == index2)
                    return item.inputControl;
                index2++;
            }
        }

        return null;
    }

    /// <summary>
    /// Tests only each enabled camera's position, not its view, against the box; returns false when
    /// no instance exists.
    /// </summary>
    public static bool isCamIntersect(AABB aabb)
    {
        if (!me)
            return false;

        for (int a = 0; a < me.count; a++)
        {
            Item item = me.items[a];
            if (item.isEnabled)
            {
                Vector3 p = item.GetUnityCam().transform.position;
                if (aabb.intersects(ref p))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One viewport: its input object, canvas image, camera, render target and popup. Built on its
    /// first enable and kept, merely deactivated, while disabled.
    /// </summary>
    public class Item
    {
        internal Transform camParentTr;
        internal Camera cam;
        internal RenderTexture target;
        int index;
        internal RawImage img;
        internal InputControl inputControl;
        internal GameObject ui;
        /// <summary>
        /// controlCreated is set only by CreatePlayer; until then Update retries player creation
        /// each frame.
        /// </summary>
        internal bool isEnabled, controlCreated;
        internal PopupMessage popup;

        internal Item(int setI)
        {
            index = setI;
        }

        internal void Update()
        {
            if (cam)
            {
                // With the second camera off, the image is hidden and the camera's target becomes
                // null, so it draws straight to the screen.
                img.enabled = Settings.isUseSecondCamera;
                RenderTexture setTarget = img.enabled ? target : null;
                if (cam.targetTexture != setTarget)
                    cam.targetTexture = setTarget;
            }
            if (!controlCreated && canNowCreateControl())
                CreatePlayer();

            UpTouchsIfNeed();
        }

        /// <summary>
        /// Builds the on-screen touch controls once, on the first touch or when forced, under this
        /// item's image; once they exist, later calls return at once.
        /// </summary>
        internal void UpTouchsIfNeed(bool forceCreate = false)
        {
            if (inputControl && inputControl.touchs)
                return;

            if (Input.touchCount > 0 || forceCreate)
            {
                inputControl.touchs = GameObject.Instantiate(Nuligine.me.ui.menuTouchs);
                inputControl.touchs.transform.SetParent(img.transform);
                nHelp.ResetLocal(inputControl.touchs.transform);
                inputControl.touchs.Init(inputControl);
            }
        }

        /// <summary>
        /// Used means the image exists and is active in the hierarchy, which Align.Do sets for the
        /// first count slots.
        /// </summary>
        internal bool isUsed()
        {
            return img && img.gameObject.activeInHierarchy;
        }

        internal void SetEnable(bool setEnalbe)
        {
            isEnabled = setEnalbe;
            if (setEnalbe)
            {
                // First enable only. CreateUI sets img and CreateCamera sets cam, and both are
                // read by UpCamSettingFrom and UpResolution further down.
                if (!inputControl)
                {
                    GameObject go = new GameObject("UserInput [" + (index + 1) + "]");
                    inputControl = go.AddComponent<InputControl>();
                    CreateUI(go);

                    CreateCamera();

                    inputControl.SetSplitItem(this);
                    // If no human prefab is available yet, Update tries again on later frames.
                    if (canNowCreateControl())
                        CreatePlayer();

                    UpCamSettingFrom();
                    UpResolution();
                }
                inputControl.gameObject.SetActive(true);
                // Input routing is recomputed on every enable, because it depends on the current
                // count.
                UpInputFrom();
            }
            else if (inputControl != null)
            {
                inputControl.gameObject.SetActive(false);
                // Disabled items stop reading keyboard and joystick but keep their objects, so
                // re-enabling skips the build.
                inputControl.isInputKeyBoard = inputControl.isJoyInput = false;
            }
        }

        /// <summary>
        /// The SplitScreenUI prefab's first child must carry a RawImage; it becomes img, and the
        /// popup is parented under it.
        /// </summary>
        void CreateUI(GameObject go)
        {
            if (ui)
                GameObject.Destroy(ui.gameObject);

            ui = GameObject.Instantiate(SplitScreen.me.SplitScreenUI);
            ui.name = "Canvas";
            ui.transform.SetParent(go.transform);
            nHelp.ResetGlobal(ui.transform);
            img = ui.transform.GetChild(0).GetComponent<RawImage>();
            popup = GameObject.Instantiate(Nuligine.me.ui.PupuMessage);
            popup.transform.SetParent(img.transform);
        }

        /// <summary>
        /// Only slot 0 may take over Nuligine.g_createControlFrom, and only while it is active. A
        /// PlayerControl becomes current as is. For a CarControl, the car becomes current and a new
        /// random human is seated in it. Otherwise a random human is spawned through SpawnPos.
        /// </summary>
        void CreatePlayer()
        {
            Control createControlFrom = index == 0 ? Nuligine.g_createControlFrom : null;
            bool createPlayer = true;
            CarControl carControl = null;

            if (createControlFrom && createControlFrom.gameObject.activeInHierarchy)
            {
                if (createControlFrom.GetComponent<PlayerControl>() != null)
                {
                    createPlayer = false;
                    inputControl.SetCurrent(createControlFrom);
                }
                else if (createControlFrom.GetComponent<CarControl>())
                    carControl = createControlFrom.GetComponent<CarControl>();
            }

            if (createPlayer)
            {
                ControlArray humans = ControlArray.byType(ControlArray.Type.Human);
                // Returns without setting controlCreated, so Update tries again later.
                if (humans == null)
                    return;

                // The integer Range excludes its max, so the index always falls inside the array.
                Control selectHuman = humans.controls[UnityEngine.Random.Range(0, humans.controls.Length)];
                PlayerControl humanControl = GameObject.Instantiate(selectHuman).GetComponent<PlayerControl>();
                inputControl.SetCurrent(carControl != null ? (Control)carControl : (Control)humanControl);

                RandomView randomView = humanControl.GetComponent<RandomView>();
                if (randomView != null)
                    randomView.ChangeView();

                if (carControl)
                    humanControl.SetParentControl(carControl);
                else SpawnPos.InitPos(humanControl, index == 0);
            }

            controlCreated = true;
        }

        /// <summary>
        /// True for slot 0 when the handed-over control is a PlayerControl; otherwise only when a
        /// human list with at least one entry exists.
        /// </summary>
        bool canNowCreateControl()
        {
            if (index == 0 && Nuligine.g_createControlFrom as PlayerControl)
                return true;

            ControlArray humans = ControlArray.byType(ControlArray.Type.Human);
            return humans && humans.controls.Length > 0;
        }

        void CreateCamera()
        {
            Camera createCameraFrom = Nuligine.me.game.useCameraFrom;
            Camera main = Camera.main;
            // The clone is untagged below, so Camera.main keeps resolving to the scene camera and
            // not to a split camera.
            if (main)
                main.enabled = false;

            camParentTr = new GameObject("Camera Tr").transform;
            camParentTr.SetParent(inputControl.transform);
            nHelp.SetGlobalTr(camParentTr, defCamTr);

            cam = GameObject.Instantiate(createCameraFrom);
            cam.gameObject.tag = "Untagged";
            if (main)
                main.enabled = true;
            
            // Only slot 0 keeps its audio listener, so the split cameras add one listener between
            // them.
            cam.GetComponent<AudioListener>().enabled = index == 0;
            cam.transform.SetParent(camParentTr);
            nHelp.ResetLocal(cam.transform);

            inputControl.unityCam = cam;
        }

        /// <summary>
        /// Slot 0 reads the keyboard and takes joystick input only in single-player. Slot n above 0
        /// takes joystick n-1 if it exists. With count 3 and one joystick, slot 1 gets joystick 0
        /// and slot 2 gets none.
        /// </summary>
        void UpInputFrom()
        {
            inputControl.isInputKeyBoard = index == 0;
            inputControl.isJoyInput = SplitScreen.me.count == 1;
            inputControl.inputFromJoy = null;

            if (index > 0 && SplitScreen.me.count > index)
            {
                int joystickIndex = index - 1;
                inputControl.isJoyInput = joystickIndex < JoyStick.instances.Count;
                if (inputControl.isJoyInput)
                    inputControl.inputFromJoy = JoyStick.instances[joystickIndex];
            }
        }

        /// <summary>
        /// The target size is the image size times the resolution alpha, clamped to at least 64 per
        /// side. A 960x540 image at alpha 0.5 gives 480x270; at alpha 0.05 it gives 64x64.
        /// </summary>
        internal void UpResolution()
        {
            if (cam != null && cam.enabled && SettingsValues.me != null)
            {
                float alpha = SettingsValues.me.render.resolution.GetAlpha();
                int setW = (int)(img.rectTransform.sizeDelta.x * alpha);
                int setH = (int)(img.rectTransform.sizeDelta.y * alpha);
                CheckSize(setW < 64 ? 64 : setW, setH < 64 ? 64 : setH);
                img.texture = target;

                cam.renderingPath = Settings.isDefferedRendering ? RenderingPath.DeferredShading : RenderingPath.Forward;
                // Reads back the path the camera actually got; SSAO, fog and the depth-normals
                // texture are enabled only when it is deferred.
                Settings.isActualDefferedRendering = cam.actualRenderingPath == RenderingPath.DeferredShading;

                var ssao = cam.GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>();
                if (ssao != null)
                {
                    ssao.m_SampleCount = SettingsValues.me.render.ssao.GetSamples();
                    ssao.enabled = SettingsValues.me.render.ssao.isEnabled() && Settings.isActualDefferedRendering;
                }

                // Tonemapping, the lookup and BloomAndFlares turn on for any type above the enum's
                // zero value; vignette and BloomOptimized turn on only for High.
                var curType = SettingsValues.me.render.colorCorrection.CurType();
                int curInt = (int)curType;
                bool isHigh = curType == SettingsValues.Render.ColorCorrection.Types.High;

                var vignetteAndChromaticAberration = cam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
                if (vignetteAndChromaticAberration != null)
                    vignetteAndChromaticAberration.enabled = isHigh;

                var tonemapping = cam.GetComponent<UnityStandardAssets.ImageEffects.Tonemapping>();
                if (tonemapping != null)
                    tonemapping.enabled = curInt > 0;

                var bloomOptimized = cam.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
                if (bloomOptimized != null)
                    bloomOptimized.enabled = isHigh;

                var colorCorrectionLookup = cam.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionLookup>();
                if (colorCorrectionLookup != null)
                    colorCorrectionLookup.enabled = curInt > 0;
                
                cam.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>().enabled = Settings.isActualDefferedRendering;

                var bloomAndFlares = cam.GetComponent<UnityStandardAssets.ImageEffects.BloomAndFlares>();
                bloomAndFlares.enabled = curInt > 0;

                cam.depthTextureMode = Settings.isActualDefferedRendering ? DepthTextureMode.DepthNormals : DepthTextureMode.None;
            }
        }

        /// <summary>
        /// With the second camera off, the target is released and dropped. Otherwise a new
        /// 24-bit-depth ARGB32 texture is made when the camera has none, a different size, or a
        /// texture other than this item's target.
        /// </summary>
        internal void CheckSize(int w, int h)
        {
            if (!Settings.isUseSecondCamera)
            {
                cam.targetTexture = null;
                if (target != null)
                    target.Release();
                target = null;
                return;
            }
            RenderTexture renderTexture = cam.targetTexture;
            if (renderTexture == null ||
                renderTexture.width != w ||
                renderTexture.height != h ||
                renderTexture != target
                )
            {
                RenderTexture newRenderTexture = new RenderTexture(w, h, 24, RenderTextureFormat.ARGB32);
                newRenderTexture.name = "MainRenderTexture";
                if (target != null)
                    GameObject.Destroy(target);
                target = newRenderTexture;
                cam.targetTexture = target;
                // The old texture is released only after the camera switches, so the camera never
                // references a released texture; this item's own old target is destroyed at the end
                // of the frame.
                if (renderTexture != null)
                    renderTexture.Release();
                Debug.Log("Resize w " + w + " h " + h);
            }
        }

        /// <summary>
        /// Does nothing until both a source camera and this item's camera exist; UpCamSettingFrom
        /// is called again from SetEnable and SetCameraSettingFrom.
        /// </summary>
        public void UpCamSettingFrom()
        {
            if (!SplitScreen.camSettingFrom || !cam)
                return;

            var srcColorLookup = SplitScreen.camSettingFrom.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionLookup>();
            var tarColorLookup = cam.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionLookup>();

            tarColorLookup.arr = srcColorLookup.arr;
            tarColorLookup.dimArr = srcColorLookup.dimArr;
            // The cached converted 3D LUT is destroyed and cleared, so it no longer reflects the
            // old arrays.
            GameObject.Destroy(tarColorLookup.converted3DLut);
            tarColorLookup.converted3DLut = null;
        }

        public Camera GetUnityCam()
        {
            return cam;
        }
    }

    /// <summary>
    /// Pixel layout for up to four viewport rects; second rows sit at y = -h/2, so y grows downward
    /// as a negative offset.
    /// </summary>
    public class Align
    {
        internal float w, h;
        internal RectTransform[] splits = new RectTransform[4];

        internal Align(float setW, float setH)
        {
            w = setW;
            h = setH;
        }

        /// <summary>
        /// Activates the first c rects and resets their rotation; rect 0 starts full-screen, which
        /// is the whole layout when c is 1.
        /// </summary>
        internal void Do(int c)
        {
            for (int s = 0; s < splits.Length; s++)
            {
                if (splits[s])
                {
                    splits[s].gameObject.SetActive(s < c);
                    splits[s].transform.localRotation = Quaternion.identity;
                }
            }

            nHelp.SetPosSize(splits[0], new Vector2(0, 0), new Vector2(w, h));
            // On iOS and Android two players split left and right. Each rect is h by w/2 before
            // its ±90° turn, so a 2400x1080 screen gives two 1080x1200 rects.
            bool isNeedSplushScreen = Platform.isOS() || Platform.isAndroid();
            if (c == 2 && isNeedSplushScreen)
            {
                splits[0].transform.localRotation = Quaternion.Euler(0, 0, -90);
                nHelp.SetPosSize(splits[0], new Vector2(w / 2, 0), new Vector2(h, w / 2));

                splits[1].transform.localRotation = Quaternion.Euler(0, 0, 90);
                nHelp.SetPosSize(splits[1], new Vector2(w / 2, -h), new Vector2(h, w / 2));
            }
            else if (c == 2)
            {
                // On other platforms two players get full-width halves, one above the other.
                nHelp.SetPosSize(splits[0], new Vector2(0, 0), new Vector2(w, h / 2));
                nHelp.SetPosSize(splits[1], new Vector2(0, -h / 2), new Vector2(w, h / 2));
            }
            else if (c == 3)
            {
                // Three players: two quarters across the top, and the third takes the whole bottom
                // half.
                nHelp.SetPosSize(splits[0], new Vector2(0, 0), new Vector2(w / 2, h / 2));
                nHelp.SetPosSize(splits[1], new Vector2(w / 2, 0), new Vector2(w / 2, h / 2));
                nHelp.SetPosSize(splits[2], new Vector2(0, -h / 2), new Vector2(w, h / 2));
            }
            else if (c == 4)
            {
                // Four players take one quadrant each, in reading order.
                nHelp.SetPosSize(splits[0], new Vector2(0, 0), new Vector2(w / 2, h / 2));
                nHelp.SetPosSize(splits[1], new Vector2(w / 2, 0), new Vector2(w / 2, h / 2));
                nHelp.SetPosSize(splits[2], new Vector2(0, -h / 2), new Vector2(w / 2, h / 2));
                nHelp.SetPosSize(splits[3], new Vector2(w / 2, -h / 2), new Vector2(w / 2, h / 2));
            }
        }
    }
}
