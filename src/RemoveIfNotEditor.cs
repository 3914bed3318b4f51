/*
 * The check runs in Awake, so in release players the object is destroyed before any of its Start
 * methods run.
 */
using UnityEngine;
/// <summary>
/// 如果既不是编辑器状态也不是调试版本，则自动删除挂载该组件的游戏物体。
/// </summary>
public class RemoveIfNotEditor : MonoBehaviour {
    private void Awake() {
        if (!Application.isEditor && !Debug.isDebugBuild) {
            Destroy(gameObject);
        }
    }
}
