/*
 * Chooses which rival car.to_fire points at, for weapons that need a target. Update clears the
 * target unless a selected, active weapon with items left needs one; otherwise it runs the search
 * every fifth frame. The search gathers killable AI-racing rivals into can_use. It keeps the
 * current target if that target is among them and a weapon fired within the last 1000 units of
 * nTime.Game. Otherwise it scores each candidate through a cached CarFireTo and takes the lowest
 * positive score, which is the nearest visible rival ahead.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CarToFire : MonoBehaviour
{
    Control car;

    Vector2 cur_dir = Vector2.zero;

    Vector2 cur_pos = Vector2.zero;

    Vector3 cur_pos3 = Vector2.zero;

    int up_count = 0;

    /// <summary>
    /// Reused between searches; only the first add_count entries are valid, and older entries
    /// beyond them are ignored.
    /// </summary>
    List<Control> can_use = new List<Control>();

    public class CarFireTo
    {
        Control car;

        float level = 0f;

        float last_ray_cast_val = 0;

        Rigidbody ourBody;

        internal CarFireTo(Control set_car, Rigidbody setOurBody)
        {
            car = set_car;
            ourBody = setOurBody;
        }

        internal float GetLevel(Vector3 cur_pos3, Vector2 cur_pos, Vector2 cur_dir)
        {
            Vector2 p2 = nHelp.xz(car.body_pos);

            Vector2 new_dir = (p2 - cur_pos).normalized;

            float dist = nHelp.length(cur_pos - p2);

            float a = nHelp.Dot(cur_dir, new_dir);

            // A dot product below 0.3 means the rival is more than about 72 degrees off the car's
            // heading; rivals closer than 2 or farther than 100 are also rejected.
            if (a < 0.3 || dist < 2 || dist > 100)
            {
                return 0;
            }

            RaycastHit hs = new RaycastHit();

            Vector3 dir = car.transform.position - cur_pos3;

            // Line of sight is cast from 1.5 above our body to the target's position, and the
            // score counts only if the hit rigidbody is the target's body.
            hPhysics.RaycastNoTriggers(new Ray(cur_pos3, dir.normalized), ref hs, dir.magnitude, ourBody);

            last_ray_cast_val = hs.rigidbody == car.body ? 1 : 0;

            // Example: a visible rival 40 units ahead scores 40, and a hidden one scores 0.
            return  (dist < 1 ? 1 : dist) * last_ray_cast_val;
        }
    }

    /// <summary>
    /// Holds one CarFireTo per rival, created on first use and kept until OnDestroy.
    /// </summary>
    public Dictionary<Control, CarFireTo> fire_to_map = new Dictionary<Control, CarFireTo>();

    void Awake()
    {
        car = GetComponent<Control>();
    }

    void OnDestroy()
    {
        car = null;
        fire_to_map.Clear();
        can_use.Clear();
    }

    void Update()
    {
        up_count++;

        if(car.to_fire && !car.to_fire.GetCanKill())
        {
            // Adding 100 makes the next check run right away once the current target can no longer
            // be killed.
            up_count += 100;
        }

        int count_weap = car.weapones.Count;

        bool can_fire_find_car = false;

        for (int i = 0; i < count_weap; ++i)
        {
            Weapone w = car.weapones[i];

            if (w.isNeedCalculateFireTo && w.gameObject.activeInHierarchy && w.isNowSelect && w.itemCount > 0)
            {
                can_fire_find_car = true;
                break;
            }
        }

        Race race = Race.me;

        if (!can_fire_find_car || !race)
        {
            car.to_fire = null;
            return;
        }

        // The search runs only after five increments, so it happens every fifth frame unless the
        // bump above forces it sooner.
        if (up_count < 5) return;
        up_count = 0;

        float player_compl = Race.complite_player;

        bool not_fire_to_PL = false;

        bool is_to_fire_to_us = false;

        bool we_ai = car.isInputFromAI();

        int add_count = 0;

        for (int i = 0; i < race.racers.Count; ++i)
        {
            InputControl ic = race.racers[i];

            Control c = ic.current;

            if (c != car)
            {
                if (ic.ai.isAiRacing())
                {
                    if (!c.GetCanKill())
                    {
                        continue;
                    }

                    if (we_ai)
                    {
                        // An AI shooter skips AI rivals that are more than 10 progress units
                        // behind the player.
                        if (c.isInputFromAI() && ic.ai.GetAiRacing().complite + 10 < player_compl)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (not_fire_to_PL)
                        {
                            if (c.isInputFromUser())
                            {
                                continue;
                            }
                        }
                    }

                    if (add_count >= can_use.Count)
                    {
                        can_use.Add(c);
                    }
                    else
                    {
                        can_use[add_count] = c;
                    }

                    add_count++;

                    if (c == car.to_fire)
                    {
                        is_to_fire_to_us = true;
                    }
                }
            }
        }

        // The current target is kept while any weapon has shot within the last 1000 units of
        // nTime.Game.
        if (is_to_fire_to_us)
        {
            bool fired_recently = car.weapones.Any(w => nTime.Game - w.last_time_shot < 1000);
            if (fired_recently)
            {
                return;
            }
        }

        cur_pos3 = car.body_pos + new Vector3(0, 1.5f, 0);
        cur_dir = nHelp.xz(car.body_dir);
        cur_pos = nHelp.xz(car.body_pos);

        float min_level = 0f;
        car.to_fire = null;

        for (int i = 0; i < add_count; ++i)
        {
            Control c = can_use[i];
            CarFireTo cf_to = null;

            if (!fire_to_map.TryGetValue(c, out cf_to))
            {
                cf_to = new CarFireTo(c, car.body);
                fire_to_map.Add(c, cf_to);
            }

            float val = cf_to.GetLevel(cur_pos3, cur_pos, cur_dir);

            if (val > 0)
            {
                // The first positive score is always taken and later scores only when they are
                // smaller, so the nearest visible rival wins.
                if (val < min_level || car.to_fire == null)
                {
                    car.to_fire = c;
                    min_level = val;
                }
            }
        }
    }
}
