using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's root object: holds the prefabs the game makes copies of, and starts the game:
/// builds the settings and the split screen with player 1, then runs each frame what belongs to
/// no single object.
/// </summary>
public class Nuligine : MonoBehaviour
{
    static internal Nuligine me;
    /// <summary>
    /// A control already in the scene that player 1 takes over; null: a person is spawned.
    /// </summary>
    static internal Control g_createControlFrom;

    [System.Serializable]
    public class Weapones
    {
        public List<GameObject> bullets = new List<GameObject>();
        public List<GameObject> mines = new List<GameObject>();
        public List<GameObject> rockets = new List<GameObject>();
    }

    [System.Serializable]
    public class UI
    {
        public Touchs menuTouchs;
        public AskBoxUI askBoxUI;
        public PopupMessage PupuMessage;
        public MenuEsc menuEsc;
    }

    [System.Serializable]
    public class Game
    {
        public Camera useCameraFrom;
    }

    public Weapones weapones = new Weapones();
    public UI ui = new UI();
    public Game game = new Game();
    public ControlTriggers temp_ControlTriggers;
    /// <summary>
    /// Set in the scene; becomes g_createControlFrom.
    /// </summary>
    public Control createControlFrom;

    void Awake()
    {
        me = this;
        g_createControlFrom = createControlFrom;
    }

    /// <summary>
    /// Runs after every Awake, so Settings, SplitScreen and the others have their me set.
    /// </summary>
    void Start()
    {
        new SettingsValues();
        SplitScreen.me.Init();
        Loading.loadingFinish = nTime.Ms;
    }

    void OnDestroy()
    {
        if (me == this)
            me = null;
    }

    void Update()
    {
        // The frame's time that TrafficItem compares (nothing else sets it).
        nTime.curFrameTime = nTime.Game;
        SettingsValues.me.Update();
        hCursor.UpMiddleMouseButton();
        hCamera.UpdateCamerasInfo();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MenuEsc.me)
                MenuEsc.Close();
            else
                MenuEsc.Open(0);
        }
    }
}
