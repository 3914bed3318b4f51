/*
 * Mine dropper holding 4 charges. Fire drops a mine through WeaponMine.Create with useMine's name,
 * at most once per 800 of nTime.Game. The AI derives its drop interval from how far this car leads
 * the first user's car and whether that car is facing it, and it drops quickly after losing life.
 */
using UnityEngine;

public class WeaponeMine1 : Weapone
{
    public AudioSource CreateSound;
    public WeaponMine useMine;
    float last_shot_live;

    private WeaponeMine1()
    {
        type = Type.CarMine;
    }

    internal override int GetMaxCount()
    {
        return 4;
    }
    //----
    protected void Update()
    {
        base.Update();
        if (GetCanUpdateAi())
        {
            UpdateAi();
        }
    }

    void UpdateAi()
    {
        // Default interval used when the car is not within 20 ahead of the first user.
        float time_shot = 20000;

        var hostUser = InputControl.GetFirstUser();
        Control hostMe = hostUser != null ? hostUser.current : null;
        //---
        if (!control.input || 
            !hostMe || 
            !hostMe.input || 
            !hostMe.input.ai.isAiRacing())
        {
            //--- Нету цели точно - игрок не в игре, ничего не добавили.
            return;
        }
        float cur_game_time = nTime.Game;

        AI_Racing my_aiRacing = control.input.ai.GetAiRacing();
        //-----------
        float dist_to_me = my_aiRacing.complite - hostMe.input.ai.GetAiRacing().complite;
        if (dist_to_me > 0 && dist_to_me < 20)
        {
            //---------  Назначаем время 
            time_shot = dist_to_me * 1000;
            //-- Смотрит на тебя?
            Vector2 vecToMe = nHelp.xz(control.body_pos - hostMe.body_pos).normalized;
            // The dot product is taken between the first user's heading and the direction from
            // that car to this one.
            float dotVec = nHelp.Dot(nHelp.xz(hostMe.body_dir).normalized, vecToMe);
            if (dotVec > 0.1f)
            {
                dotVec = dotVec * 0.5f + 0.5f;
                // dot 0.6 becomes 0.8 and scales the interval by 0.2, so 5000 becomes 1000; dot 1
                // gives 0.
                time_shot *= (1 - dotVec);
            }
        }
        //---

        if (control.live < last_shot_live)
        {
            //--- Подбил!
            time_shot = 300;//Быстро пускаем
        }
        // The interval is compared with the time since the last drop.
        if (cur_game_time - last_time_shot > time_shot)
        {
            if (!my_aiRacing.is_real_far)
            {
                // Life is recorded only when a mine is dropped, so any loss since the last drop
                // triggers the 300 interval.
                last_shot_live = control.live;
                Fire();
            }
        }
    }

    internal override void Fire()
    {
        if (itemCount > 0 && nTime.Game - last_time_shot > 800)
        {
            MinusOneItem();
            WeaponMine.Create(control, useMine.name);
        }
    }
}
