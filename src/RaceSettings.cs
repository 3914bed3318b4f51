using UnityEngine;

/// <summary>
/// Scene-wide race data: the ghost material a respawned car wears (CarRespaum).
/// </summary>
public class RaceSettings : MonoBehaviour
{
	internal static RaceSettings me;
	public Material RespauMaterial;

	void Awake()
	{
		me = this;
	}

	void OnDestroy() { if (me == this) me = null; }
}
