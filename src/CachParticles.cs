/*
 * Plays particle prefabs by reusing copies pooled per prefab. PlayAll looks up the prefab's list,
 * drops copies whose object is gone, and takes the first copy whose timeEnd has passed; if none is
 * free, Create instantiates a new one and measures its play length. The chosen copy is then moved,
 * activated, its particle systems and sounds restarted, and its timeEnd pushed forward.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays copies of particle prefabs (impacts, explosions, glass) and keeps them for reuse: a copy
/// is taken again once its longest particle system has run its duration and particle lifetime.
/// Made on first use.
/// </summary>
public class CachParticles : MonoBehaviour
{
    static CachParticles _me;
    internal static CachParticles me
    {
        get
        {
            // After OnDestroy clears _me, the next access makes a new pool object.
            if (!_me)
                _me = new GameObject("CachParticles").AddComponent<CachParticles>();
            return _me;
        }
    }

    class Item
    {
        internal GameObject go;
        internal ParticleSystem[] systems;
        internal AudioSource[] sounds;
        internal float length;
        internal float timeEnd;
    }

    /// <summary>
    /// A prefab's list only grows through Create and only shrinks when a copy's object is gone.
    /// </summary>
    Dictionary<GameObject, List<Item>> cach = new Dictionary<GameObject, List<Item>>();

    void OnDestroy()
    {
        if (_me == this)
            _me = null;
    }

    internal void PlayAll(Transform at, GameObject prefab)
    {
        PlayAll(at.position, at.rotation, prefab);
    }

    internal void PlayAll(Vector3 pos, Quaternion rot, GameObject prefab)
    {
        List<Item> items;
        if (!cach.TryGetValue(prefab, out items))
        {
            items = new List<Item>();
            cach.Add(prefab, items);
        }
        Item item = null;
        for (int i = 0; i < items.Count; i++)
        {
            // A copy destroyed with its scene is dropped.
            if (!items[i].go)
            {
                // The i-- keeps the loop on the item that slides into this index.
                items.RemoveAt(i--);
                continue;
            }
            // A copy still playing is skipped, so a prefab played twice within its length gets a
            // second copy.
            if (nTime.Game >= items[i].timeEnd)
            {
                item = items[i];
                break;
            }
        }
        if (item == null)
            item = Create(prefab, items);

        item.go.transform.position = pos;
        item.go.transform.rotation = rot;
        item.go.SetActive(true);
        for (int i = 0; i < item.systems.Length; i++)
            item.systems[i].Play();
        for (int i = 0; i < item.sounds.Length; i++)
            item.sounds[i].Play();
        item.timeEnd = nTime.Game + item.length;
    }

    Item Create(GameObject prefab, List<Item> items)
    {
        Item item = new Item();
        item.go = Instantiate(prefab);
        item.go.transform.SetParent(transform);
        item.systems = item.go.GetComponentsInChildren<ParticleSystem>(true);
        item.sounds = item.go.GetComponentsInChildren<AudioSource>(true);
        for (int i = 0; i < item.systems.Length; i++)
        {
            ParticleSystem ps = item.systems[i];
            // Seconds times 1000 give the milliseconds of nTime.Game. For example, duration 2 and
            // lifetime 1.5 give 3500. A prefab with no particle system keeps length 0, so its copy
            // is free again on the next call.
            item.length = Mathf.Max(item.length, (ps.duration + ps.startLifetime) * 1000);
        }
        items.Add(item);
        return item;
    }
}
