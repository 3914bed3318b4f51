/*
 * Offers one car for sale at a spot. In play mode it loads the shared list of bought car names
 * from PlayerPrefs, strips the CarPos marker mesh and deactivates itself until a CarSellArea calls
 * SetCanUse. SetCanUse takes the car from the ControlArray car pool at CarPos, or releases it; the
 * car is locked while unbought and priced from its CostK. A user-driven player entering the
 * trigger gets a CarSellUI under their input canvas. CarSellUI.Buy then calls Buy, which records
 * the name, saves the list and removes the collider and sale mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class CarSell : MonoBehaviour
{
    public CarSellUI useUI;
    /// <summary>
    /// Shared by every seller. It holds file_name values and is saved as one '*'-joined string
    /// under the PlayerPrefs key CarSell.
    /// </summary>
    public static List<string> alreadyBuy = new List<string>();
    internal CarControl useCar;
    internal Transform CarPos;
    public string file_guid, file_name;
    internal TrafficItem CreatedItem;
    [Header("Дебаг")]
    public bool canUse = false;
    void Awake()
    {
        canUse = false;
        CarPos = transform.FindChild("CarPos");
        if (Application.isPlaying)
        {
            Load();
            Destroy(CarPos.GetComponent<MeshRenderer>());
            Destroy(CarPos.GetComponent<MeshFilter>());
            // Cars bought in an earlier session are unlocked and their sale trigger is removed
            // straight away.
            if (alreadyBuy.isExists(file_name)) AlreadyBuy();
            gameObject.SetActive(false);
        }
    }

    public void SetCanUse(bool set)
    {
        // A repeated call with the same value is ignored, so the car is spawned or released only
        // once per transition.
        if (canUse == set) return;
        canUse = set;
        if (canUse)
        {
            gameObject.SetActive(true);
            if (!carItem && ControlArray.byType(ControlArray.Type.Car))
            {
                carItem = ControlArray.byType(ControlArray.Type.Car).GetOrCreate(null, file_name);
                if (carItem)
                {
                    // The car is placed one unit above CarPos and then aligned to it. It stays
                    // locked until bought and is held back from the pool cache while on display.
                    carItem.EnalbeCar(null, CarPos.position + Vector3.up, CarPos.rotation);
                    carItem.control.isLocked = !isBuy;
                    carItem.holdNotBackToCach = true;
                    var c = carItem.control as CarControl;
                    c.Align(CarPos.position, CarPos.rotation, 2);
                    // This is the price shown in the UI: CostK 12 gives 12000. It stays 0 until a
                    // car item has been obtained.
                    cost = c.CostK * 1000;
                }
            }
        }
        else if (carItem)
        {
            gameObject.SetActive(false);
            carItem.control.isLocked = false;
            carItem.holdNotBackToCach = false;
            var b = carItem.control as CarControl;
            // The car is disabled only when its child_controls list is empty; otherwise it stays
            // in the world, unlocked.
            if (b.child_controls.isEmpty()) carItem.Disable();
            carItem = null;
        }
    }

    private PlayerControl entered;
    private CarSellUI ui;
    void OnTriggerEnter(Collider col)
    {
        var pc = col.gameObject.GetComponent<PlayerControl>();
        // Only a top-level player (no parent_control) driven by user input opens the sale UI.
        if (!pc || pc.parent_control || !pc.isInputFromUser()) return;
        entered = pc;
        SetVisibleUI(true);
    }

    void OnTriggerExit(Collider col)
    {
        if (entered && col.gameObject.GetComponent<PlayerControl>() == entered)
        {
            entered = null;
            SetVisibleUI(false);
        }
    }

    void SetVisibleUI(bool setVisible)
    {
        if (setVisible && !ui)
        {
            ui = Instantiate(useUI);
            // The panel is parented to the entering player's input rectUI, so entered must be set
            // before SetVisibleUI(true) is called.
            ui.transform.SetParent(entered.input.rectUI);
            ui.Init(this, cost);
        }
        else if (!setVisible && ui)
        {
            Destroy(ui.gameObject);
            ui = null;
        }
    }

    internal void Resume() { SetVisibleUI(false); }
    private int cost;
    private TrafficItem carItem;
    private bool isBuy;

    internal void Buy()
    {
        SetVisibleUI(false);
        // Saving, unlocking and the analytics event happen only when AddIfNotExits reports that
        // the name was added.
        if (alreadyBuy.AddIfNotExits(file_name))
        {
            Save();
            AlreadyBuy();
            Analytics.CustomEvent("BuyCar", new Dictionary<string, object>() { { "car", file_name } });
        }
    }

    private void AlreadyBuy()
    {
        // Removing the collider stops OnTriggerEnter from offering this car again.
        Destroy(GetComponent<Collider>());
        Destroy(transform.FindChild("mesh").gameObject);
        isBuy = true;
        if (carItem)
            carItem.control.isLocked = false;
    }

    void Save()
    {
        string s = string.Empty;
        for (int i = 0; i < alreadyBuy.Count; i++)
        {
            // Names are joined with '*' and no trailing separator, so ["a","b"] becomes "a*b".
            s += alreadyBuy[i] + (i + 1 != alreadyBuy.Count ? "*" : string.Empty);
        }
        PlayerPrefs.SetString("CarSell", s);
    }

    void Load()
    {
        // Only the first seller to load fills the shared list; later sellers see it non-empty and
        // reuse it.
        if (alreadyBuy.isEmpty() && PlayerPrefs.HasKey("CarSell"))
        {
            alreadyBuy = PlayerPrefs.GetString("CarSell").Split('*').ToList();
        }
    }
}
