/*
 * Drives a garage editing screen for one car. Start finds the input control, reparents this UI
 * under it and calls Init, which copies the car's CarMaterial and CarPaintItems settings into the
 * menu widgets. From then on the widgets are the source of truth: each Update writes them back
 * into the material and the paint layer being edited, blocks the car's input, and swings the
 * camera to a fixed view. Paint layers are edited through editItem, and SetEditItem flushes widget
 * values into the outgoing layer before loading the next one. OnDestroy undoes the input and
 * camera changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CarGarageUI : MonoBehaviour {
    /// <summary>
    /// Start sets this to the newest instance; createdCount goes up in Start and down in OnDestroy.
    /// </summary>
    static internal CarGarageUI lastCreate;
    static internal int createdCount;
    public CarControl car;
    /// <summary>
    /// Copied into cam.offset on the first Update with a car, and reset to zero in OnDestroy.
    /// </summary>
    public Vector3 camOffset;
    public RectTransform root;
    [Header("Body")]
    public MenuColor bodyColor;
    public MenuSettingText bodyTextures;
    public MenuSliderOver bodyMettalic, bodyGloss;
    [Header("Wheel")]
    public MenuColor wheelColor;
    public MenuSettingText wheelType;
    public MenuSliderOver wheelMettalic, wheelGloss;
    [Header("CarPaint")]
    public MenuColor paintBaseColor;
    public MenuColor paintColor;
    public MenuSliderOver paintRotate, paintSize, paintAcpect, paintDepth;
    public MenuSettingBool paintSymetry, paintFlipX, paintFlipY;
    public MenuButtonGroup paintFinish;
    public Text paintLayerText;
    public Image paintLayerImg;
    /// <summary>
    /// Game time at which a layer was last selected; UpPaint flashes that layer's color until 1500
    /// units later, and zero means no flash.
    /// </summary>
    float paintTimeChange;
    CarMaterial carMat;
    public CarPaintSprite paintSpriteSrc;
    public RectTransform paintSprites;
    internal CarPaintItems carPaint;
    /// <summary>
    /// When true, picking a sprite in the grid adds a new layer instead of replacing the sprite of
    /// the current one (see CarPaintSprite.MakeActive).
    /// </summary>
    internal bool paintShowAsAdd;

    void Start() {
        lastCreate = this;

        // EventCarGarage.input wins; otherwise the first split-screen user is used.
        InputControl ctrl = EventCarGarage.input ?? SplitScreen.GetUserInputByIndex(0);
        if (ctrl) {
            // An inspector-assigned car is kept; otherwise the controlled object is used if it is
            // a CarControl.
            this.car = this.car ?? ctrl.current as CarControl;
            transform.SetParent(ctrl.rectUI);
        }

        createdCount++;
        MenuGroup group = GetComponentInChildren<MenuGroup>();
        if (group != null && group.buttons.Count > 0) {
            group.buttons[0].MakeActive(false);
        }

        if (car) {
            Init(car);
        }

        // Starts the camera swing timer; Update sets it to -1 once the swing completes.
        startCamRotate = nTime.Game;
        hCursor.CheckState();
    }

    void OnDestroy() {
        if (car && car.input) {
            car.input.isInputBlocked = false;
            Cam cam = car.input.cam;
            cam.offset = Vector3.zero;
            cam.canRoateByMouse = true;
        }
        car = null;
        carMat = null;
        createdCount--;

        hCursor.CheckState();
    }

    /// <summary>
    /// Latched when the middle button goes down: a press that starts over the menu, slider panel or
    /// color picker never rotates the camera while held.
    /// </summary>
    bool isMousePressOnUI;
    Quaternion wasCamRot;
    float startCamRotate;
    /// <summary>
    /// Camera and input setup waits for the first Update with a car, so it also happens when Init
    /// is called after Start.
    /// </summary>
    bool wasInit;
    void Update() {
        if (!car || car.input == null) {
            return;
        }
        Cam cam = car.input.cam;
        if (!wasInit) {
            wasInit = true;
            wasCamRot = cam.root_node.GetRotW();
            cam.offset = camOffset;
            cam.canRoateByMouse = false;
            car.input.isInputBlocked = true;
        }

        root.gameObject.SetActive(!MenuEsc.me);

        if (carMat) {
            carMat.body.color = bodyColor.GetColor();
            carMat.body.Mettalic = bodyMettalic.GetValue().ToFloatSafe();
            carMat.body.Gloss = bodyGloss.GetValue().ToFloatSafe();

            carMat.wheel.color = wheelColor.GetColor();
            carMat.wheel.Mettalic = wheelMettalic.GetValue().ToFloatSafe();
            carMat.wheel.Gloss = wheelGloss.GetValue().ToFloatSafe();

            // Texture option values are the 1-based strings built in Init; an index outside the
            // texture array keeps the current texture.
            int numTexture = bodyTextures.GetValue().ToIntFafe() - 1;
            if (numTexture >= 0 && numTexture < carMat.textures.Length) {
                carMat.texture = carMat.textures[numTexture];
            }

            carMat.Apply();
        }

        if (Input.GetKeyDown(KeyCode.Mouse2)) {
            isMousePressOnUI =
                nHelp.isMouseIntersect(root, Input.mousePosition) ||
                MenuSliderPanel.IsUnderMouse() ||
                MenuColorPicker.IsUnderMouse();
        }
        cam.canRoateByMouse = Input.GetKey(KeyCode.Mouse2) && !isMousePressOnUI;
        // Swing: rotTime = elapsed / 1500, so 750 elapsed slerps halfway from the saved rotation
        // to the body rotation turned 120° about Y; only yaw is applied. The frame with rotTime
        // above 1 still lands at the clamped end, then startCamRotate becomes -1.
        if (startCamRotate >= 0) {
            float rotTime = (nTime.Game - startCamRotate) / 1500f;
            Quaternion targetBodyRot = car.body_rot * Quaternion.Euler(0, 120, 0);
            Quaternion setRot = nHelp.Slerp(wasCamRot, targetBodyRot, Mathf.Clamp01(rotTime));
            cam.root_node.SetRotW(Quaternion.Euler(0, setRot.eulerAngles.y, 0));
            startCamRotate = rotTime > 1 ? -1 : startCamRotate;
        }

        UpPaint();
    }

    void FixedUpdate() {
        // Scales X and Z velocity by 0.93 each physics step and leaves Y alone, so gravity still
        // acts; after 10 steps about 0.48 of the horizontal speed remains.
        float friction = 0.93f;
        if (car && !car.body.IsSleeping()) {
            car.body.velocity = nHelp.Mul(car.body.velocity, new Vector3(friction, 1, friction));
        }
    }

    public void Init(CarControl setCar) {
        car = setCar;
        carMat = car.GetComponent<CarMaterial>();
        carPaint = car.GetComponent<CarPaintItems>();
        if (carMat) {
            bodyColor.SetColor(carMat.body.color);
            bodyMettalic.SetValue("" + carMat.body.Mettalic);
            bodyGloss.SetValue("" + carMat.body.Gloss);

            wheelColor.SetColor(carMat.wheel.color);
            wheelMettalic.SetValue("" + carMat.wheel.Mettalic);
            wheelGloss.SetValue("" + carMat.wheel.Gloss);
        }

        // The texture selector is only filled when there is more than one texture: values
        // "1".."N", with the selection set to the matching index + 1, or "1" if none matches.
        if (carMat && carMat.textures.Length > 1) {
            bodyTextures.values = new string[carMat.textures.Length];
            int curNum = 1;
            for (int n = 0; n < bodyTextures.values.Length; n++) {
                bodyTextures.values[n] = (n + 1).ToString();
                if (carMat.texture == carMat.textures[n]) {
                    curNum = n + 1;
                }
            }
            bodyTextures.SetValue(curNum.ToString());
        }

        if (carPaint) {
            paintBaseColor.SetColor(carPaint.baseColor);
            InitPaintSprites();
        }

        // Relies on Unity's object-to-bool conversion, so the body color widget hides when the car
        // has no CarMaterial.
        bodyColor.gameObject.SetActive(carMat);
        bodyTextures.gameObject.SetActive(carMat && carMat.textures.Length > 1);
    }

    public void FixCar() {
        car.FixIt();
    }
    /// <summary>
    /// SetEditItem(null) first flushes the widgets into the current layer so the save includes
    /// them; destroying the object then runs OnDestroy.
    /// </summary>
    public void Finish() {
        SetEditItem(null);
        EventCarGarage.SaveLoadCar(car, true);
        GameObject.Destroy(gameObject);
    }
    void CarPaint_EditItemToUI() {
        CarPaintItems.Item it = editItem;
        if (it == null) {
            return;
        }
        paintColor.SetColor(it.color);
        paintRotate.SetCur(it.rot.z);
        paintSize.SetCur(it.size);
        paintAcpect.SetCur(it.acpect);
        paintSymetry.SetBool(it.isSymetry);
        paintFlipX.SetBool(it.isFlipX);
        paintFlipY.SetBool(it.isFlipY);
        paintDepth.SetCur(it.depth);
    }
    /// <summary>
    /// Only rot.z is taken from a widget; the X and Y rotation come from RayCastAlign.
    /// </summary>
    void CarPaint_UI2EditEitem() {
        CarPaintItems.Item it = editItem;
        if (it == null) {
            return;
        }
        it.color = paintColor.GetColor();
        it.rot.z = paintRotate.GetCur();
        it.size = paintSize.GetCur();
        it.acpect = paintAcpect.GetCur();
        it.isSymetry = paintSymetry.GetBool();
        it.isFlipX = paintFlipX.GetBool();
        it.isFlipY = paintFlipY.GetBool();
        it.depth = paintDepth.GetCur();
    }
    internal CarPaintItems.Item editItem;
    /// <summary>
    /// The outgoing item is written from the widgets before switching, which also replaces any
    /// flash-tinted color with the widget color.
    /// </summary>
    internal void SetEditItem(CarPaintItems.Item set) {
        if (editItem != null) {
            CarPaint_UI2EditEitem();
        }
        editItem = set;
        if (editItem != null) {
            CarPaint_EditItemToUI();
            paintTimeChange = nTime.Game;
        }
    }
    /// <summary>
    /// Switches without flushing the previous item or starting a flash; CarPaintSprite.MakeActive
    /// calls it right after adding a layer.
    /// </summary>
    internal void SetLastSetItem(CarPaintItems.Item setItem) {
        editItem = setItem;
        CarPaint_EditItemToUI();
    }
    public void CarPaint_Finish() {
        SetEditItem(null);
    }
    public void CarPaint_Clone() {
        // Flushes the widgets first so the clone copies the values currently shown.
        CarPaint_UI2EditEitem();
        SetEditItem(carPaint.Clone(editItem));
    }
    public void CarPaint_Delete() {
        // The item returned by Remove becomes the new edit target; when it is null, the
        // paintFinish button is activated.
        SetEditItem(carPaint.Remove(editItem));
        if (editItem == null) {
            paintFinish.MakeActive(true);
        }
    }
    public void CarPaint_MoveUp() {
        carPaint.Move(editItem, true);
    }
    public void CarPaint_MoveDown() {
        carPaint.Move(editItem, false);
    }

    public void CarPaint_SelectNext() {
        SetEditItem(carPaint.SelectChange(editItem, true));
    }
    public void CarPaint_SelectPrev() {
        SetEditItem(carPaint.SelectChange(editItem, false));
    }
    /// <summary>
    /// Runs every frame: sets the "k / n" layer label (1-based), moves the layer under a
    /// right-drag, writes the widgets into the layer, applies the flash, and redraws with UpImage.
    /// </summary>
    void UpPaint() {
        if (!carPaint) return;
        CarPaintItems.Item it = editItem;
        carPaint.baseColor = paintBaseColor.GetColor();
        if (it == null || !it.sprite) {
            paintLayerText.text = "...";
            return;
        }
        int curIt = carPaint.items.IndexOf(it) + 1;
        paintLayerText.text = "" + curIt + " / " + carPaint.items.Count;
        paintLayerImg.sprite = it.sprite;
        paintLayerImg.color = paintColor.GetColor();

        RayCastAlign(it);

        CarPaint_UI2EditEitem();
        // Because CarPaint_UI2EditEitem has just reset the color from the widget, the tint does
        // not build up across frames. blend = |sin(t·30)| swings between the color and its
        // inverse; at t = 0.05, sin(1.5) ≈ 0.997, almost fully inverted.
        if (paintTimeChange > Mathf.Epsilon) {
            float blendTime = (nTime.Game - paintTimeChange) / 1500f;
            if (blendTime > 1f || editItem == null) {
                paintTimeChange = 0;
            } else {
                Color baseColor = editItem.color;
                float blend = Mathf.Abs(Mathf.Sin(blendTime * 30));
                editItem.color = nHelp.Blend(baseColor, new Color(1 - baseColor.r, 1 - baseColor.g, 1 - baseColor.b, 1 - baseColor.a), blend);
            }
        }
        carPaint.UpImage();
    }
    /// <summary>
    /// Only while the right mouse button is held. The ray runs from the first user's camera through
    /// the cursor up to 15 units, ignores triggers, and counts only a hit on this car's rigidbody.
    /// The hit is stored in car-local space.
    /// </summary>
    void RayCastAlign(CarPaintItems.Item cur) {
        if (!Input.GetMouseButton(1)) {
            return;
        }

        Camera cam = InputControl.GetFirstUser().unityCam;
        Ray ray = cam.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0));
        RaycastHit hit = new RaycastHit();
        if (hPhysics.RaycastNoTriggers(ray, ref hit, 15) && hit.rigidbody == car.body) {
            cur.pos = nHelp.worldPositionToLocal(car.transform, hit.point);
            cur.rot = new Vector3(0, 0, 0);
            // Roof or underside hits (|normal·up| > 0.7) get (90,180,0). Side hits, whose normal
            // is nearly perpendicular to the car's back direction (|dot| < 0.3), get (0,90,0).
            // Front and back keep zero. rot.z is restored from the rotate widget right after, in
            // UpPaint.
            Vector3 shipDir = car.body_rot * Vector3.back;
            if (Mathf.Abs(nHelp.Dot(hit.normal, Vector3.up)) > 0.7f) {
                cur.rot = new Vector3(90, 180, 0);
            } else if (Mathf.Abs(nHelp.Dot(hit.normal, shipDir)) < 0.3f) {
                cur.rot = new Vector3(0, 90, 0);
            }
        }
    }
    /// <summary>
    /// Lays out one cell per sprite from every CarPaintSprites folder, 10 per row. The cell size is
    /// width / 10, so a 500-wide panel gives 50-unit cells and the 11th sprite sits at (0,-50). The
    /// grid and the template are hidden afterwards, so the template never shows as a choice.
    /// </summary>
    void InitPaintSprites() {
        float curX = 0;
        float curZ = 0;
        CarPaintSprite src = paintSpriteSrc;
        int numInStr = 10;
        float sizeBlock = paintSprites.rect.width / numInStr;
        if (CarPaintSprites.me) {
            List<CarPaintSprites.Folder> folders = CarPaintSprites.me.folders;
            foreach (CarPaintSprites.Folder fo in folders) {
                foreach (Sprite sp in fo.sprites) {
                    CarPaintSprite el = GameObject.Instantiate<CarPaintSprite>(src);
                    el.transform.SetParent(paintSprites.transform);

                    // Each cell first copies the template's global transform; the anchored
                    // position and size set next override only the layout.
                    nHelp.SetGlobalTr(el.transform, nHelp.GetGlobalTr(src.transform));

                    el.GetComponent<RectTransform>().anchoredPosition = new Vector2(curX, curZ);
                    el.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeBlock, sizeBlock);
                    curX += sizeBlock;
                    if (curX >= sizeBlock * numInStr) {
                        curX = 0;
                        curZ -= sizeBlock;
                    }

                    el.SetSprite(sp);
                }
            }
        }
        paintSprites.gameObject.SetActive(false);
        src.gameObject.SetActive(false);
    }
    public void PaintOnShow() {
        // With no layers the picker opens in add mode; otherwise the last layer is selected for
        // editing.
        if (carPaint.items.isEmpty<CarPaintItems.Item>()) {
            PaintAddNew();
        } else {
            SetEditItem(carPaint.items.Last<CarPaintItems.Item>());
        }
    }
    public void PaintAddNew() {
        paintShowAsAdd = true;
        // Toggles the picker, so a second press closes it.
        paintSprites.gameObject.SetActive(!paintSprites.gameObject.activeInHierarchy);
    }
    public void PaintShowSelect() {
        paintShowAsAdd = false;
        paintSprites.gameObject.SetActive(!paintSprites.gameObject.activeInHierarchy);
    }
}
