/*
 * Holds one MeshRenderer reference, lod, which can be set in the Inspector.
 */
using UnityEngine;

public class ShadowsLod : MonoBehaviour {

	public MeshRenderer lod;

}
