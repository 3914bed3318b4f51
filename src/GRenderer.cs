using UnityEngine;

namespace nu
{
    /// <summary>
    /// Renderer of a mesh made in code (the tyre marks): shows the MeshFilter's mesh with
    /// m_Material, which the maker sets right after adding it.
    /// </summary>
    public class GRenderer : MonoBehaviour
    {
        public Material m_Material;

        void Start()
        {
            var mr = gameObject.AddComponent<MeshRenderer>();
            mr.sharedMaterial = m_Material;
        }
    }
}
