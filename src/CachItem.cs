using UnityEngine;

/// <summary>
/// An item of a pool: while inactive it waits in the pool to be shown again.
/// </summary>
public class CachItem : MonoBehaviour
{
    internal void ReturnToCach()
    {
        gameObject.SetActive(false);
    }
}
