/*
 * Base component whose CheckOnRelease reports release readiness; it returns true by default.
 */
using UnityEngine;

public class OnReleaseGameCheck : MonoBehaviour
{
    virtual public bool CheckOnRelease()
    {
        return true;
    }
}
