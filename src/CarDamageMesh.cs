/*
 * Registers this object's mesh with the mesh set of the nearest parent CarDamage so the mesh can
 * be deformed. In low-memory mode it does nothing, and it logs when CarDamage or the mesh is
 * missing.
 */
using UnityEngine;

public class CarDamageMesh : MonoBehaviour
{
	Mesh usedMesh;
	bool isWhite;
	float timeChange;
	int ColorCount;

	void Awake()
	{
		if(Settings.isLowMemory() == true)
		{
			return;
		}

		CarDamage cd = GetComponentInParent<CarDamage>();

		if(cd != null && cd.damage_meshs != null)
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			if(mf && mf.mesh)
			{
				Mesh usedMesh = mf.sharedMesh;
                // Passes mf.mesh, which Unity makes a per-object instance, together with the
                // shared asset mesh.
                cd.damage_meshs.Add(mf.mesh, usedMesh, transform, cd.transform);
            }
            else { Debug.Log("Fail CarDamageMesh Add Mesh, meshFilter is null, name " + name + " carName " + (cd != null ? cd.name : string.Empty)); }
		}
		else Debug.Log("Car error[" + (cd != null ? cd.name : string.Empty) + "] CarDamageMesh awake fail!");
	}
}
