/*
 * A clickable cell in the paint sprite picker. It fits its sprite inside the cell while keeping
 * the aspect ratio. When activated, it adds a new paint layer or changes the sprite of the layer
 * that the parent CarGarageUI is editing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarPaintSprite : MenuButton {
    public RawImage panel;
    public Image image;
    internal Color panelColor;
    internal Sprite sprite;

    void Awake() {
        isStaickPos = true;
        // The panel stays transparent until selected; SetContentActive then turns it green.
        panelColor = panel.color;
        panel.color = new Color(0, 0, 0, 0);
        image.color = Color.white;
    }

    internal void SetSprite(Sprite setSprite) {
        base.InitParent();

        this.sprite = setSprite;
        image.sprite = setSprite;
        float acpect = nHelp.GetSizeAcpect(sprite);
        RectTransform rt = image.GetComponent<RectTransform>();
        Vector2 sizeBlock = GetComponent<RectTransform>().sizeDelta;

        // Inset 3 per side. A 50 cell gives a 44 area, and acpect 2 gives 44×22, placed at y = -(3
        // + 11) = -14. An acpect from 1 up to 1.0001 keeps the image's existing size.
        float pad = 3;
        sizeBlock.x -= pad * 2;
        sizeBlock.y -= pad * 2;
        if (acpect > 1.0001f) {
            rt.sizeDelta = new Vector2(sizeBlock.x, sizeBlock.y / acpect);

        } else if (acpect < 1) {
            rt.sizeDelta = new Vector2(sizeBlock.x * acpect, sizeBlock.y);

        }
        rt.anchoredPosition = new Vector2(pad + (sizeBlock.x - rt.sizeDelta.x) * 0.5f, -(pad + (sizeBlock.y - rt.sizeDelta.y) * 0.5f));
    }
    protected override bool isContainValue() {
        return false;
    }

    internal override void MakeActive(bool isMouseKlick) {
        CarGarageUI car_ui = GetComponentInParent<CarGarageUI>();
        if (car_ui.carPaint) {
            // Adds a layer when nothing is being edited or the picker is in add mode. Re-setting
            // the same item then reloads the widgets and starts the flash.
            if (car_ui.editItem == null || car_ui.paintShowAsAdd) {
                car_ui.SetLastSetItem(car_ui.carPaint.AddItem(sprite));
            }
            car_ui.editItem.sprite = sprite;
            car_ui.SetEditItem(car_ui.editItem);

            // The picker closes on a mouse click, or when this cell already holds keyboard focus.
            if (focusManger.curActive == this || isMouseKlick) {
                transform.parent.gameObject.SetActive(false);
            }
        }

        base.MakeActive(isMouseKlick);
    }

    internal override void SetContentActive(bool set) {
        if (Application.isPlaying) {
            // Only in play mode: green when selected, otherwise transparent.
            panel.color = isSelected ? new Color(0, 0.6f, 0, 1) : new Color(0, 0, 0, 0);
        }
        UpPanelColor(panel);
    }
}
