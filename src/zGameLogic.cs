using DG.Tweening;
using UnityEngine;

public class zGameLogic//逻辑流程管理，界面，开始，流程切换之类 mainApp
{
    public enum GAME_WORLD_STATE
    {
        NONE,			//nothing here
        PRELOAD,		//预加载
        LOGIN,			//等待登录（选择登录或离线对战）
        BIGWORD_OVERVIEW,//大地图，农场全貌，自家房间
        FARM_REAPING,	//收割时段
    };
    static zGameLogic m_Instance;
    protected GameObject m_CurWorld;
    protected int m_CurSceneParam;
    protected GAME_WORLD_STATE m_CurState;

    public static zGameLogic Instance()
    {
        if (m_Instance == null)
        {
            m_Instance = new zGameLogic();
        }
        return m_Instance;
    }
    public bool IsLogined()
    {
        return m_CurState == GAME_WORLD_STATE.BIGWORD_OVERVIEW
            || m_CurState == GAME_WORLD_STATE.FARM_REAPING;
    }
    public void Tick()
    {
        if (IsLogined())
        {
            zUserData.Instance.TickOnline();
            //作引导
            Task.zTaskMgr.instance.Tick();

        }
    }

    public void Init()
    {
#if UNITY_ANDROID
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
            UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
        {
            Application.targetFrameRate = 5000;
        }
        else
        {
            Application.targetFrameRate = 100;
        }
#endif
        zData.Load();
        zUserData.Instance.Load();
        Task.zTaskMgr.instance.Init();
    }

    public void GetGameState(out GAME_WORLD_STATE state, out int param)
    {
        state = m_CurState;
        param = m_CurSceneParam;
    }
    public void ChangeGameStage(GAME_WORLD_STATE gws, int param)
    {
        if (m_CurState != gws || m_CurSceneParam != param)
        {
            zUIPateMan.Instance.CleanUp();
            zFollowCamera.Instance.SetTarget(null);
            //kill tweening

            System.Collections.Generic.List<DG.Tweening.Tween> tweens = DG.Tweening.DOTween.TweensById("scene",false);
            if (tweens != null)
            {
                Debug.Log(" --- kill tweening num " + tweens.Count);
                foreach (var tween in tweens)
                {
                    if (tween.target != null)
                    {
                        Debug.Log(" --- kill tweening " + tween.ToString());
                        tween.Kill();
                        Debug.Log(" --- kill tweening AFTER");
                    }
                    else
                    {
                        tween.Kill();
                    }
                }
            }
            else
            {
                Debug.Log(" --- no tweening now");
            }

            if (m_CurWorld != null)
            {
                zSceneMap sceneMap = m_CurWorld.GetComponent<zSceneMap>();
                if (sceneMap != null)
                {
                    sceneMap.CleanUp();
                }
                zUtils.DestroyGameObject(m_CurWorld);
            }
            m_CurWorld = null;
        }
        else
        {
            // While the world is still loading there is none yet; its load calls OnChangedMap.
            if (m_CurWorld != null)
            {
                m_CurWorld.GetComponent<zSceneMap>().OnChangedMap();
            }
            return;
        }

        m_CurState = gws;
        m_CurSceneParam = param;
        switch (gws)
        {
            default:
                break;
            case GAME_WORLD_STATE.LOGIN:
                {
                    zUIMan.Instance().ShowUI("ui/prefabs/ui_start");
                    break;
                }
            case GAME_WORLD_STATE.BIGWORD_OVERVIEW:
                {
                    zUIMan.Instance().ShowHUD();
                    LoadScene(zUserData.Instance.GetOverviewMapPath());

                    zUserData.Instance.last_scene_id = 0;
                    break;
                }
            case GAME_WORLD_STATE.FARM_REAPING:
                {
                    zUIMan.Instance().ShowHUD();
                    LoadScene(zUserData.Instance.GetFarmMapPath(param));

                    zUserData.Instance.last_scene_id = param;
                    break;
                }

        }
    }

    public void OnApplicationPause(bool pause)
    {
        bool bStartLogined = IsLogined();

        if (pause)
        {
            if (bStartLogined)
            {
                zUserData.Instance.Offline();
            }
        }
        else
        {
            if (bStartLogined)
            {
                zUserData.Instance.Online();
            }
        }
    }
    public void OnApplicationQuit()
    {
        if (IsLogined())
        {
            zUserData.Instance.Offline();
            Task.zTaskMgr.instance.Release();
        }
    }
    public int GetCurFarmID()
    {
        if (m_CurState == GAME_WORLD_STATE.FARM_REAPING)
        {
            return m_CurSceneParam;
        }
        else if (m_CurState == GAME_WORLD_STATE.BIGWORD_OVERVIEW)
        {
            return 0;
        }
        return -1;
    }
    public zFarmLand GetFarm()
    {
        if (!m_CurWorld)
        {
            return null;
        }
        return m_CurWorld.GetComponent<zFarmLand>();
    }
    public zHomeLand GetHome()
    {
        if (!m_CurWorld)
        {
            return null;
        }
        return m_CurWorld.GetComponent<zHomeLand>();
    }
    public void LoadScene(string scenePath)
    {
        if (!zUserData.Instance.IsGuideFinished())
        {
            GameObject guide = zAppEntry2.Instance.GetGuideRoot();
            if(guide != null)
            {
                guide.GetComponent<CanvasGroup>().alpha = 0f;
            }
        }
        zUIMan.Instance().ShowUIEx("ui/prefabs/ui_loading", (ui_base ui) =>
        {
            ui_loading loadingUI = ui as ui_loading;
            zResourceManager.Instance.LoadAsync(scenePath, (Object o) =>
            {
                m_CurWorld = Object.Instantiate(o) as GameObject;
                loadingUI.LoadFinished();
                loadingUI.AddFinishCallback(() =>
                {
                    string bgm = zUserData.Instance.GetSceneBGM(m_CurSceneParam);
                    zSoundManager.Am.PlayMusic("sound/"+bgm);
                    if(m_CurSceneParam == 0)
                    {
                        zFollowCamera.Instance.SetCameraDist(zConfig.camera_z_dist_overview);
                    }
                    else
                    {
                        float dist = zUserData.Instance.camera_dist;
                        if(dist > zConfig.camera_z_dist_farm)
                        {
                            zUserData.Instance.camera_dist = zConfig.camera_z_dist_farm;
                        }                        
                        dist = Mathf.Clamp(zUserData.Instance.camera_dist, zConfig.camera_z_far_in_farm, zConfig.camera_z_dist_farm);
                        zFollowCamera.Instance.SetCameraDist(dist);
                        zFollowCamera.Instance.SetNearFar(zConfig.camera_z_dist_farm, zConfig.camera_z_far_in_farm);
                    }
                    m_CurWorld.GetComponent<zSceneMap>().OnChangedMap();

                    if(!zUserData.Instance.IsGuideFinished())
                    {
                        zTimer.Instance.RunDelayTask(0.1f, () =>
                        {
                            if (!zUserData.Instance.IsGuideFinished())
                            {
                                GameObject guide = zAppEntry2.Instance.GetGuideRoot();
                                if (guide != null)
                                {
                                    guide.GetComponent<CanvasGroup>().alpha = 1f;
                                }
                            }
                        });
                    }

                });
            }
            );
        }
        );
    }

    public bool IsHostReaperDoingValidMoveInCurrentScene()
    {
        int scene_id = GetCurFarmID();
        if (zUserData.Instance.host_reaper_in_farmId != scene_id)
        {
            return false;
        }
        zFarmLand farm = GetFarm();
        if (null == farm)
            return false;
        return farm.IsHostReaperWorkingInFarmLand();        
    }
}
