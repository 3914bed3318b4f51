using UnityEngine;

/// <summary>
/// The head of a person: where the first person camera sits, and what it hides so the view is
/// not blocked.
/// </summary>
public class PlayerHead : MonoBehaviour
{
    public Transform headTr;

    Renderer[] headRenderers;

    void Awake()
    {
        // Without a set head the whole person counts as its head.
        if (!headTr)
            headTr = transform;
        headRenderers = headTr.GetComponentsInChildren<Renderer>(true);
    }

    internal void SetVisibleHead(bool visible)
    {
        for (int i = 0; i < headRenderers.Length; i++)
            headRenderers[i].enabled = visible;
    }
}
