/*
 * Component with no behaviour of its own; its Start does nothing.
 */
using UnityEngine;

public class StartPos : MonoBehaviour
{
    void Start()
    {
    }
}
