using UnityEngine;

public class WeaponeSetup : MonoBehaviour
{
    public Weapone SelectPrefab;
    public bool ForceInitInGame = false;

    internal Weapone created;

    private void Start()
    {
        if (ForceInitInGame)
        {
            Create();
        }
    }

    /// <summary>
    /// Creates the weapon only once; every call then adds one fill step. If no prefab was ever set,
    /// created is still null here and nothing is filled.
    /// </summary>
    public Weapone Create()
    {
        if (SelectPrefab != null && !created)
        {
            created = GameObject.Instantiate(SelectPrefab);
			// A weapon forced into the game never runs out of items.
			created.InfinityItems = ForceInitInGame;
            created.transform.SetParent(transform);
            created.transform.ResetLocal();
            created.Init();
        }
        if (created)
        {
            created.FillStep();
        }
        return created;
    }
}
