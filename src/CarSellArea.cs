/*
 * Shows the sale spots under it only while at least one user-driven player is inside its trigger.
 * Children start inactive, and entries and exits are tracked in a list. When the list changes
 * between empty and non-empty, every child is toggled and every CarSell below, inactive ones
 * included, gets SetCanUse.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarSellArea : MonoBehaviour
{
    List<Control> enterControls = new List<Control>();

    void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        var control = col.gameObject.GetComponent<PlayerControl>();
        if (control)
        {
            // This also counts players whose parent control takes user input.
            if (control.isInputFromUser() || control.isParentInputFromUser())
                UpEnterCount(control, true);
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (enterControls.Count > 0)
        {
            var control = col.gameObject.GetComponent<PlayerControl>();
            if (control)
            {
                if (control.isInputFromUser() || control.isParentInputFromUser())
                    UpEnterCount(control, false);
            }
        }
    }

    void UpEnterCount(PlayerControl player, bool isEnter)
    {
        var start = enterControls.Count;
        if (isEnter) enterControls.Add(player);
        else enterControls.Remove(player);
        for (int i = 0; i < enterControls.Count; i++)
        {
            var c = enterControls[i];
            // Destroyed or inactive players are dropped, and the index steps back one so the entry
            // that shifted into its place is not skipped.
            if (!c || !c.gameObject.activeInHierarchy) { enterControls.Remove(c); i--; }
        }
        // It acts only on crossing zero: a count going from 1 to 2 changes nothing, while 1 to 0
        // hides everything.
        if (start == 0 && enterControls.Count > 0 || start > 0 && enterControls.Count == 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(enterControls.Count > 0);
            }
            var sells = GetComponentsInChildren<CarSell>(true);
            foreach (var item in sells)
            {
                item.SetCanUse(enterControls.Count > 0);
            }
        }
    }
}
