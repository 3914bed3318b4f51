/*
 * Holds four parent transforms, reachable through the static me set in Awake.
 */
using UnityEngine;

public class Created : MonoBehaviour
{
    internal static Created me;
    public Transform Sleds;
    public Transform WeaponeItems;
    public Transform Cars;
    public Transform Humans;

    void Awake()
    {
        me = this;
    }

}
