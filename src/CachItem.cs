using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item of a pool: while inactive it waits in the pool to be shown again.
/// </summary>
public class CachItem : MonoBehaviour
{
    /// <summary>
    /// The items waiting in the pool; a new race shows them again.
    /// </summary>
    static internal List<CachItem> cach = new List<CachItem>();

    internal void ReturnToCach()
    {
        gameObject.SetActive(false);
        cach.AddIfNotExits(this);
    }
}
