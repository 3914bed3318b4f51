using UnityEngine;

/// <summary>
/// A player's message popup; SplitScreen puts one on every player's view.
/// </summary>
public class PopupMessage : MonoBehaviour
{
}
