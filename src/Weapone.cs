/*
 * Base class for car weapons. Init registers each weapon in the weapones list of its parent
 * Control and gives it ammunition, and the itemCount setter and MinusOneItem move the single
 * selection among the registered weapons as they fill and empty. WeaponeAzot1 weapons are kept out
 * of that selection. FireIfSelect and Update call the subclass's Fire only while the weapon is
 * selected and fire is held. LookAt aims a turret root at the control's target, and GetCanUpdateAi
 * throttles the AI firing checks of subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Weapone : MonoBehaviour
{
    internal Control control;
    /// <summary>
    /// nTime.Game of the last spent item; subclasses compare against it to space their shots.
    /// </summary>
    internal float last_time_shot = 0;
    int _itemCount;

    /// <summary>
    /// Rises 0.03 per LookAt call while a target is held and falls 0.03 otherwise, clamped to 0 to
    /// 1.
    /// </summary>
    internal float last_color = 0;
    /// <summary>
    /// Smoothed local rotation of the turret root, carried between LookAt calls.
    /// </summary>
    internal Quaternion last_rot;
    /// <summary>
    /// When true, an emptied weapon refills through FillStep instead of deactivating.
    /// </summary>
    internal bool InfinityItems = false;

    internal Type type;
    /// <summary>
    /// Set true by WeaponeGun1 and WeaponeRocket1.
    /// </summary>
    internal bool isNeedCalculateFireTo;
    /// <summary>
    /// Call counter used by GetCanUpdateAi.
    /// </summary>
    protected int skipCountOnUpdate;

    internal bool isNowSelect;
    /// <summary>
    /// Fire-held state from FireIfSelect; Update clears it once the weapon is no longer selected.
    /// </summary>
    protected bool firePressed;
    protected bool autoInit;
    public Sprite iconSprite;
    public string iconText;

    internal int itemCount
    {
        get
        {
            return _itemCount;
        }
        set
        {
            // Acts only on a real change, so setting the same count neither reselects nor calls
            // ItemCountChanget.
            if (_itemCount != value)
            {
                // Going from empty to stocked: azot weapons are deselected, and a selected weapon
                // that is empty hands the selection to this one. If no non-azot weapon was
                // selected, this one takes it. For example, with the gun selected at 0 items and
                // rockets going from 0 to 1, the rockets become selected. The object is
                // reactivated because emptying deactivates it.
                if (_itemCount == 0 && value > 0 && control)
                {
                    //Start Show Property
                    bool hadSomeSelect = false;
                    for (int i = 0; i < control.weapones.Count; i++)
                    {
                        var weapone = control.weapones[i];
                        if (weapone is WeaponeAzot1)
                        {
                            weapone.isNowSelect = false;
                            continue;
                        }
                        if (weapone.isNowSelect)
                        {
                            hadSomeSelect = true;
                            if (weapone.itemCount == 0)
                            {
                                weapone.isNowSelect = false;
                                isNowSelect = true;
                                break;
                            }
                        }
                    }
                    if (!hadSomeSelect && !(this is WeaponeAzot1))
                    {
                        isNowSelect = true;
                    }
                    gameObject.SetActive(true);
                }
                // The value is stored before ItemCountChanget, so overrides see the new count.
                _itemCount = value;
                ItemCountChanget();
            }
        }
    }

    void Awake()
    {
        // Stays disabled until Init, so Update cannot reach Fire before control is set.
        enabled = false;
        if (autoInit)
        {
            Init();
        }
    }

    void OnDestroy()
    {
        if (control)
        {
            control.weapones.Remove(this);
        }
    }

    internal virtual void DestroyAfterRace()
    {
        Destroy(gameObject);
    }

    internal virtual void Init()
    {
        // Needs a Control among the parents, which is dereferenced at once.
        control = GetComponentInParent<Control>();
        control.weapones.Add(this);
        // Only the first weapon registered on a control starts selected.
        isNowSelect = control.weapones.Count == 1;
        enabled = true;
        // Starts at half a fill step, using integer division: the base gives 10 / 2 = 5 and the
        // azot gives 5 / 2 = 2. Going up from 0 runs the setter's selection step.
        itemCount = FillStepCount() / 2;
    }

    internal bool isType(Bonus.BonusType bonusType)
    {
        return 
            (bonusType == Bonus.BonusType.BonusAzot && type == Type.CarAzot) ||
            (bonusType == Bonus.BonusType.BonusMine && type == Type.CarMine) ||
            (bonusType == Bonus.BonusType.BonusBullet && type == Type.CarBullet) ||
            (bonusType == Bonus.BonusType.BonusRoket && type == Type.CarRocket);
    }
    internal virtual bool AddOne()
    {
        // Adds a single item and returns false when the weapon is already full.
        if (itemCount < GetMaxCount())
        {
            itemCount++;
            return true;
        }
        return false;
    }
    protected void MinusOneItem()
    {
        last_time_shot = nTime.Game;
        // The decrement goes through the setter, so ItemCountChanget runs before the zero check.
        if (--itemCount == 0)
        {
            if (InfinityItems)
            {
                FillStep();
            }
            else
            {
                // Selection is handed over before the object is deactivated, which also stops this
                // weapon's Update.
                SelectNextWeapone();
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Picks the non-azot weapon with the most items, needing more than 0; on a tie the first one
    /// wins. This weapon is at 0 here and is never chosen, so when no other weapon has items the
    /// selection stays on it.
    /// </summary>
    void SelectNextWeapone()
    {
        Weapone nextWeapone = null;
        for (int i = 0; i < control.weapones.Count; i++)
        {
            var weapone = control.weapones[i];
            if (weapone is WeaponeAzot1)
            {
                continue;
            }
            int nextWeaponeItemsCount = nextWeapone ? nextWeapone.itemCount : 0;
            if (weapone.itemCount > nextWeaponeItemsCount)
            {
                nextWeapone = weapone;
            }
        }
        if (nextWeapone)
        {
            nextWeapone.isNowSelect = true;
            isNowSelect = false;
        }
    }
    //-------------
    internal virtual void FillStep()
    {
        int next_value = itemCount + FillStepCount();
        // Clamped to the maximum; a gun at 15 plus 30 ends at 30.
        itemCount = next_value > GetMaxCount() ? GetMaxCount() : next_value;
    }
    internal virtual int FillStepCount()
    {
        return GetMaxCount();
    }
    internal virtual int GetMaxCount()
    {
        return 10;
    }
    internal void RaceFill()
    {
        // Refills only an empty weapon, to one fill step.
        if (itemCount == 0)
        {
            itemCount = FillStepCount();
        }
    }
    internal virtual void Fire()
    {
        throw new Exception("Imp it");
    }
    //------------
    protected virtual void Update()
    {
        // Clearing the flag on deselection stops held fire when the selection moves to another
        // weapon.
        if (firePressed && !isNowSelect)
        {
            firePressed = false;
        }
        if (firePressed)
        {
            Fire();
        }
    }

    internal void LookAt(Transform root)
    {
        if (root == null || control == null)
        {
            return;
        }
        float lerp_to_color;
        // Tracks the target only while there is one and ammunition remains; otherwise the root is
        // aimed back to its rest rotation.
        if (control.to_fire && itemCount > 0)
        {
            Vector3 end_look = control.to_fire.body_pos;
            root.LookAt(end_look);
            lerp_to_color = last_color + 0.03f > 1 ? 1 : last_color + 0.03f;
        }
        else
        {
            //--- Восстановить
            lerp_to_color = last_color - 0.03f < 0 ? 0 : last_color - 0.03f;
            root.localRotation = Quaternion.identity;
        }

        //--- апдейт локальных переменных
        root.localRotation = last_rot = nHelp.Slerp(last_rot, root.localRotation, 0.1f);
        if (Mathf.Abs(lerp_to_color - last_color) > Mathf.Epsilon)
        {
            last_color = lerp_to_color;
        }
    }

    protected virtual bool GetCanUpdateAi()
    {
        skipCountOnUpdate++;
        // The counter goes 1 to 11 and resets, so the AI test runs once every 11 calls and returns
        // false on all the others.
        if(skipCountOnUpdate > 10)
        {
            skipCountOnUpdate = 0;
            return itemCount > 0 &&
                   //--- AI
                   control.input &&
                   control.isInputFromAI() &&
                   control.input.ai.isAiRacing() &&
                   control.input.ai.GetAiRacing().can_auto_resp;
        }
        return false;
    }

    protected virtual void ItemCountChanget()
    {

    }

    public enum Type
    {
        CarAzot,
        CarRocket,
        CarBullet,
        CarMine,
        Unknown,
    }

    public void FireIfSelect(bool isStart)
    {
        // A press fires at once only on a selected weapon; the flag keeps Update firing until a
        // call with false.
        firePressed = isStart && isNowSelect;
        if (firePressed)
        {
            Fire();
        }
    }
}
