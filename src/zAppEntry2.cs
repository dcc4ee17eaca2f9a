/*
 * Bootstraps the game from one persistent object. Awake publishes the static Instance and keeps
 * the object across scene loads. Start waits for zTimeUtil's async setup, then loads the UI,
 * guide, top-most, console and camera prefabs, adds vibration, initialises zGameLogic and enters
 * LOGIN. Each frame Update drives zTimer and then zGameLogic. Pause and quit are forwarded to
 * zGameLogic, and quit also resets the stage, cleans up the UI and clears DOTween.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class zAppEntry2 : MonoBehaviour {
    public static zAppEntry2 Instance;
    /// <summary>
    /// Copied into zConfig.debug_skip_guide only when Start runs, so changing it later has no
    /// effect.
    /// </summary>
    public bool SkipGuide;
    public bool UseServerTime = true;

    GameObject mGuideManObj;
    GameObject mTopMostUIObj;
    /// <summary>
    /// Null until the UIGuideRoot prefab is instantiated inside Start's time-init callback.
    /// </summary>
    public GameObject GetGuideRoot() { return mGuideManObj; }
    // Use this for initialization
    void Start()
    {
        zConfig.debug_skip_guide = SkipGuide;
        Debug.Log("After CallMain");
        Debug.Log("save file path:" + zConfig.user_save_file());

        // Tweens are recycled by default and run without DOTween's safe mode, so a tween whose
        // target is destroyed is not caught for you.
        DOTween.Init(recycleAllByDefault: true, useSafeMode: false);

        // Every load and the game init sit inside this callback, so nothing is created until
        // zTimeUtil reports it is ready.
        zTimeUtil.InitAsync(UseServerTime, () =>
        {
            // load resource 
            zResourceManager.Instance.LoadSync("ui/prefabs/zPateRoot", (UnityEngine.Object o) => {
                UnityEngine.Object.Instantiate(o);
            });
            zResourceManager.Instance.LoadSync("ui/prefabs/UIRoot", (UnityEngine.Object o)=> {
                UnityEngine.Object.Instantiate(o);
                // sync UI camera
                zUIMan.Instance().GetCanvas().worldCamera = zUIPateMan.Instance.GetCamera();
            });
            zResourceManager.Instance.LoadSync("ui/prefabs/UIGuideRoot", (UnityEngine.Object o) => {
                mGuideManObj = UnityEngine.Object.Instantiate(o) as GameObject;
            });
            zResourceManager.Instance.LoadSync("ui/prefabs/UICanvasTopMost", (UnityEngine.Object o) => {
                mTopMostUIObj = UnityEngine.Object.Instantiate(o) as GameObject;
            });
            zResourceManager.Instance.LoadSync("ui/prefabs/ui_console", (UnityEngine.Object o) => {
                UnityEngine.Object.Instantiate(o);
            });
            // Loads FollowCamera only when no root object of that name exists, so a scene that
            // already has one keeps it.
            if (GameObject.Find("/FollowCamera") == null)
            {
                zResourceManager.Instance.LoadSync("FollowCamera", (UnityEngine.Object o) => {
                    UnityEngine.Object.Instantiate(o);
                });
            }

            this.gameObject.AddComponent<zVibrateMan>();

            zGameLogic game = zGameLogic.Instance();
            game.Init();
            Debug.Log("After GameInit");
            // Enters LOGIN only after Init, and zSDKManager is added after that.
            game.ChangeGameStage(zGameLogic.GAME_WORLD_STATE.LOGIN, 0);

            this.gameObject.AddComponent<zSDKManager>();
        });
    }

    // Update is called once per frame
    void Update()
    {
        zTimer.Instance.Update();
        zGameLogic.Instance().Tick();
    }

    void OnApplicationPause(bool pause)
    {
        if (zGameLogic.Instance() != null)
        {
            zGameLogic.Instance().OnApplicationPause(pause);
        }

        if (pause)
        {
            Debug.Log("暂停");
        }
        else
        {
            Debug.Log("运行");
        }
    }

    void OnApplicationQuit()
    {
        if (zGameLogic.Instance() != null)
        {
            zGameLogic.Instance().OnApplicationQuit();
            // Runs after the quit hook so zGameLogic sees the quit before its stage is set to
            // NONE.
            zGameLogic.Instance().ChangeGameStage(zGameLogic.GAME_WORLD_STATE.NONE, 0);
        }        
        zUIMan.Instance().CleanUp();
        DG.Tweening.DOTween.Clear(false);
    }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }
    void OnDestroy()
    {
        Instance = null;
    }

    void OnWinInitSize()
    {
        // Switches to a windowed 720 by 1280 portrait resolution.
        Screen.SetResolution(720, 1280, false);
    }
}
