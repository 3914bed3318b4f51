using UnityEngine;

/// <summary>
/// Scene object holding the effect prefabs of things that break, e.g. the glass of car windows.
/// </summary>
public class Talteza : MonoBehaviour
{
    internal static Talteza me;

    [System.Serializable]
    public class CrashWindows
    {
        // Glass of windows with a radius over 0.6, and of smaller ones.
        public ParticleSystem big;
        public ParticleSystem medium;
    }

    [System.Serializable]
    public class Destructions
    {
        public CrashWindows CrashCarWindows = new CrashWindows();
    }

    public Destructions destruction = new Destructions();

    void Awake()
    {
        me = this;
    }

    void OnDestroy()
    {
        if (me == this)
            me = null;
    }
}
