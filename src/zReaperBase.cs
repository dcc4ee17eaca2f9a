/*
 * Drives a reaper across a farm plot each frame: UpdateReaperLogic ages any slow effect, takes its
 * speed from GetCurSpeedMax in auto mode, moves it through GetNextMovePos, which bounces or clamps
 * it at the plot edges, and passes the speed to the nested model loader's blade and wheel
 * controls. Callers test plants with HitPlantByPosition, whose horizontal ratio picks one of three
 * cut effects in TryPlayHitPlantFx, and AddGrassToPackage turns collected value into whole
 * rewards. SetFarm and SetModel load effects and models through zResourceManager callbacks. Init
 * must run before the first update because it creates the audio sources.
 */
using UnityEngine;

public class zReaperBase : MonoBehaviour
{
    /// <summary>
    /// In auto mode this is 0 or 1, and it is multiplied by 720 to give the blade spin speed.
    /// </summary>
    protected int m_EngineLevel;
    protected BoxCollider mBC;

    public float m_curPackValue;

    public float m_maxPackValue = 100;
    public zUserData.REAPER_WORK_STATE workingMode;

    protected zFarmLand mAttachedFarm;
    protected Vector3 mMoveDir = Vector3.zero;
    protected float m_MoveSpeedBase = 5f;

    protected float m_curRealSpeed;

    /// <summary>
    /// Counts down per frame in UpdateReaperLogic, and slowSpeedDelta returns to zero when it runs
    /// out.
    /// </summary>
    protected float slowRemainTime;
    /// <summary>
    /// Zero or negative offset added to m_MoveSpeedBase, clamped by SetSlow so the sum never drops
    /// below fix_min_reaper_speed.
    /// </summary>
    protected float slowSpeedDelta;

    private AudioSource mMoveSound;
    /// <summary>
    /// Cut sound sources; TryPlayCutSFX takes the first idle one while the cooldown allows.
    /// </summary>
    private AudioSource[] mAudioSourceList = new AudioSource[2];
    protected AudioSource mHitSound;

    public bool mIsHostReaper;

    /// <summary>
    /// One cut effect instance plus a countdown; Tick plays it while remainFxTime is positive and
    /// stops it when the time runs out, calling PlayFx only when the state changes, so particles
    /// are not restarted every frame.
    /// </summary>
    protected class ParticleGroup
    {
        public GameObject m_particleFx;
        public float remainFxTime;
        public bool m_isParticlePlaying;
        public void CleanUp()
        {
            zUtils.DestroyGameObject(m_particleFx);
            m_particleFx = null;
            m_isParticlePlaying = false;
            remainFxTime = 0;
        }
        public void PlayFx( bool bPlay, bool bForce = false )
        {
            if(m_particleFx == null)
            {
                return;
            }
            ParticleSystem[] parts = m_particleFx.GetComponentsInChildren<ParticleSystem>();
            for(int  i= 0, imax = parts.Length; i < imax ;i ++ )
            {
                var ps = parts[i];
                if ( bPlay)
                {
                    ps.Play(true);
                }
                else
                {
                    // A forced stop clears live particles at once, while a normal stop lets
                    // emitted ones finish.
                    ps.Stop(true, bForce ? ParticleSystemStopBehavior.StopEmittingAndClear : ParticleSystemStopBehavior.StopEmitting);
                }
            }
        }
        public void Tick()
        {
            if (remainFxTime > 0.0f)
            {
                if (!m_isParticlePlaying)
                {
                    m_isParticlePlaying = true;
                    PlayFx( true);
                }
                remainFxTime -= Time.deltaTime;
            }
            else
            {
                if (m_isParticlePlaying)
                {
                    m_isParticlePlaying = false;
                    PlayFx(false);
                }
            }
        }
    }

    private GameObject mFxSpeedUp;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Returns true during the guide while the guide forbids movement, or while the attached farm
    /// is reaping everything.
    /// </summary>
    public virtual bool ShouldKeepStop()
    {
        if (!zUserData.Instance.IsGuideFinished() && !zUIGuideMan.Instance.CanReaperMove())
        {
            //新手引导阶段收割机不动
            return true;
        }
        if(mAttachedFarm!=null && mAttachedFarm.IsReapingAll())
        {
            return true;
        }
        return false;
    }

    public float GetRealMoveSpeed()
    {
        return m_curRealSpeed;
    }

    public virtual float GetCurSpeedMax()
    {
        if (zUserData.Instance.IsOffline())
        {
            return 0;
        }
        if (ShouldKeepStop())
        {
            return 0;
        }
        // Slow is floored first, then auto speed-up adds a flat bonus and the buff multiplies;
        // e.g. base 5, slow delta -2, bonus 1, scale 2 gives (3+1)*2 = 8 (if 3 is above the
        // floor), then capped at fix_max_reaper_speed.
        float speed = Mathf.Max(zConfig.fix_min_reaper_speed, m_MoveSpeedBase + slowSpeedDelta);
        if (zUserData.Instance.IsAutoSpeedUpInEffect())
        {
            speed += zConfig.fix_reaper_speed_up;
        }
        // 加成
        int buffScale = zUserData.Instance.GetBuff(zUserData.BUFF_TYPE.ALL_REAPER_SPEEDUP).GetBuffScale();
        speed *= buffScale;
        return Mathf.Min(zConfig.fix_max_reaper_speed, speed);
    }

    /// <summary>
    /// Replaces any earlier slow instead of stacking; e.g. base 5, slow 10, minimum 1 gives delta
    /// -4, so the speed stays at 1.
    /// </summary>
    public virtual void SetSlow(float slow, float duration)
    {
        slowSpeedDelta = -slow;
        if (m_MoveSpeedBase+slowSpeedDelta < zConfig.fix_min_reaper_speed)
        {
            slowSpeedDelta = zConfig.fix_min_reaper_speed - m_MoveSpeedBase;
        }
        slowRemainTime = duration;
    }

    /// <summary>
    /// Creates a child at the reaper's origin on the CLICK_ENTRY layer, tagged with tagName, with
    /// its own default BoxCollider.
    /// </summary>
    protected void PrepareClick(string tagName)
    {
        var hitctrl = new GameObject("HitRoot");
        hitctrl.transform.SetParent(transform, false);
        hitctrl.transform.localPosition = Vector3.zero;
        hitctrl.layer = LayerMask.NameToLayer("CLICK_ENTRY");
        hitctrl.tag = tagName;
        hitctrl.AddComponent<BoxCollider>();
    }
    
    public virtual void Init()
    {
        // The first collider among children is used for now; SetModel replaces it with the loaded
        // model's collider.
        mBC = GetComponentInChildren<BoxCollider>();

        for (int i = 0; i < mAudioSourceList.Length; i++)
        {
            mAudioSourceList[i] = gameObject.AddComponent<AudioSource>();
            mAudioSourceList[i].spatialBlend = 1.0f;
            mAudioSourceList[i].rolloffMode = AudioRolloffMode.Linear;
            mAudioSourceList[i].minDistance = zConfig.sfx_min_dist;
            mAudioSourceList[i].maxDistance = zConfig.sfx_max_dist;
        }

        mMoveSound = gameObject.AddComponent<AudioSource>();
        // The move sound depends on the current farm and loops, and UpdateReaperLogic starts and
        // stops it by speed.
        var svid = zUserData.Instance.GetReaperMoveSound(zGameLogic.Instance().GetCurFarmID());
        zSoundManager.Am.Prepare3DSFX(mMoveSound, svid, true);

        mHitSound = gameObject.AddComponent<AudioSource>();
        // Non-looping; GetNextMovePos plays it when the reaper touches a plot edge.
        zSoundManager.Am.Prepare3DSFX(mHitSound, 2011, false);
        mHitSound.playOnAwake = false;
    }

    public bool IsBladeEngineStart()
    {
        return m_EngineLevel > 0;
    }

    /// <summary>
    /// A cheap world-bounds test comes first, then an exact test in the collider's local space so
    /// rotation counts; horizonRatio runs from 0 at the left edge to 1 at the right, e.g. size.x 2,
    /// center 0, local x 0.5 gives (0.5+1)/2 = 0.75, and stays -1 on a miss or with no collider.
    /// </summary>
    public bool HitPlantByPosition(ref Vector3 position, out float horizonRatio)
    {
        horizonRatio = -1;
        if (mBC)
        {
            if (mBC.bounds.Contains(position))
            {
                Vector3 local_pos = mBC.transform.InverseTransformPoint(position);
                float halfwidth = mBC.size.x * 0.5f;
                float halflen = mBC.size.z * 0.5f;
                float xmax = mBC.center.x + halfwidth;
                float xmin = mBC.center.x - halfwidth;
                if (local_pos.x < xmax &&
                    local_pos.x > xmin &&
                    local_pos.z < mBC.center.z + halflen &&
                    local_pos.z > mBC.center.z - halflen
                    )
                {
                    horizonRatio = (local_pos.x - xmin) / (xmax - xmin);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds the cut effects only when the current farm's effect path differs from
    /// particleFxPath, so repeat calls for the same farm only reattach the farm.
    /// </summary>
    public void SetFarm(zFarmLand farm)
    {
        mAttachedFarm = farm;
        string fxPath = zUserData.Instance.GetFarmParticleFxPath(zGameLogic.Instance().GetCurFarmID());
        if (!fxPath.Equals(particleFxPath))
        {
            // Group 0 stands for all three, since the load callback fills them together.
            if (m_ParticleGroup[0] != null &&
                m_ParticleGroup[0].m_particleFx != null)
            {
                foreach (var pg in m_ParticleGroup)
                {
                    pg.CleanUp();
                }
            }
            zResourceManager.Instance.LoadSync(fxPath, (o) =>
            {
                // The path is recorded only inside the callback, so a load that never calls back
                // is tried again on the next SetFarm.
                particleFxPath = fxPath;
                for (int i=0 ;i < m_ParticleGroup.Length; i++)
                {
                    var pg = m_ParticleGroup[i];
                    if (pg == null)
                    {
                        pg = new ParticleGroup();
                        m_ParticleGroup[i] = pg;
                    }
                    pg.m_particleFx = Instantiate(o) as GameObject;
                    pg.m_particleFx.transform.SetParent(transform, false);
                    // Indices 0, 1, 2 sit at x -0.38, 0 and 0.38, matching the left, center and
                    // right buckets in TryPlayHitPlantFx.
                    pg.m_particleFx.transform.localPosition = new Vector3((-0.38f+ i *0.38f), 0, 0);
                    pg.m_particleFx.transform.localEulerAngles = Vector3.zero;
                    pg.PlayFx(false, true);
                }
            });

            //also load speed up
            zResourceManager.Instance.LoadSync(zConfig.path_fx_daoju_che_jiasu_01, (o) =>
            {
                mFxSpeedUp = Instantiate(o, transform, false) as GameObject;
                mFxSpeedUp.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Clears every loaded effect at once without touching timers or playing flags.
    /// </summary>
    public void StopAllCutGFX()
    {
        for(int i = 0;i < m_ParticleGroup.Length;i++)
        {
            var pg = m_ParticleGroup[i];
            if (pg != null)
            {
                pg.PlayFx(false, true);
            }
        }
    }

    public BoxCollider GetBoxCollider()
    {
        return mBC;
    }

    /// <summary>
    /// Predicts the position one frame ahead; if it enters the bodyWidth margin inside the plot,
    /// auto mode mirrors the blocked axes and turns randomly within ±30 degrees, while other modes
    /// zero the blocked component; moveDir is updated through the ref.
    /// </summary>
    protected virtual Vector3 GetNextMovePos(ref Vector3 moveDir)
    {
        Vector3 offset = moveDir * m_curRealSpeed * Time.deltaTime;
        Vector3 next_pos = transform.position + offset;

        if (mAttachedFarm != null)
        {
            float bodyWidth = GetBodyWidth();
            // plantRect lies in farm space; its y component is compared against world z below.
            Vector3 minpos = mAttachedFarm.gameObject.transform.TransformPoint(mAttachedFarm.plantRect.min);
            Vector3 maxpos = mAttachedFarm.gameObject.transform.TransformPoint(mAttachedFarm.plantRect.max);
            bool collisionX = next_pos.x <= minpos.x + bodyWidth || next_pos.x >= maxpos.x - bodyWidth;
            bool collisionZ = next_pos.z <= minpos.y + bodyWidth || next_pos.z >= maxpos.y - bodyWidth;
            if (collisionX || collisionZ)
            {
                if (workingMode == zUserData.REAPER_WORK_STATE.Working_Auto)
                {
                    Vector3 dir = new Vector3(moveDir.x, 0, moveDir.z);
                    if (collisionX)
                    {
                        dir.x = -dir.x;
                    }
                    if (collisionZ)
                    {
                        dir.z = -dir.z;
                    }
                    moveDir = Quaternion.AngleAxis(Random.Range(-30.0f, 30.0f), Vector3.up) * dir;
                }
                else
                {
                    if (collisionX)
                    {
                        moveDir.x = 0;
                    }
                    if (collisionZ)
                    {
                        moveDir.z = 0;
                    }
                }
                // The step is recomputed with the new direction, and the hit sound marks the edge
                // contact.
                offset = moveDir * m_curRealSpeed * Time.deltaTime;
                next_pos = transform.position + offset;
                mHitSound.Play();
            }
        }
        return next_pos;
    }

    /// <summary>
    /// In auto mode speed and direction come from this frame's maximum and facing; in other modes
    /// m_curRealSpeed and mMoveDir are left as they are.
    /// </summary>
    public virtual void UpdateReaperLogic()
    {
        if (slowRemainTime > 0)
        {
            slowRemainTime -= Time.deltaTime;
            if (slowRemainTime <= 0)
            {
                slowSpeedDelta = 0;
            }
        }

        if (workingMode == zUserData.REAPER_WORK_STATE.Working_Auto)
        {
            m_curRealSpeed = GetCurSpeedMax();
            // The engine counts as running only while the speed exceeds float.Epsilon.
            m_EngineLevel = (m_curRealSpeed > float.Epsilon) ? 1 : 0;
            mMoveDir = transform.forward;
        }

        if(m_curRealSpeed > float.Epsilon)
        {
            transform.position = GetNextMovePos(ref mMoveDir);
            // Facing follows the possibly bounced direction, so the next auto frame reads it back
            // as transform.forward.
            transform.forward = mMoveDir;
        }

        mModelLoader.SetBladeSpeed(m_EngineLevel * 720);
        mModelLoader.SetWheelSpeed(m_curRealSpeed);

        foreach(var pg in m_ParticleGroup)
        {
            pg?.Tick();
        }

        // This cooldown gates TryPlayCutSFX.
        if(nextSFXCD > 0)
        {
            nextSFXCD -= Time.deltaTime;
        }

        if(m_curRealSpeed > 0 && !mMoveSound.isPlaying)
        {
            mMoveSound.Play();
        }
        else if(m_curRealSpeed < float.Epsilon && mMoveSound.isPlaying)
        {
            mMoveSound.Stop();
        }

        if (mFxSpeedUp != null)
        {
            int buffScale = zUserData.Instance.GetBuff(zUserData.BUFF_TYPE.ALL_REAPER_SPEEDUP).GetBuffScale();
            // The speed-up effect shows under auto speed-up or when the buff scale is above 1.
            mFxSpeedUp.SetActive(zUserData.Instance.IsAutoSpeedUpInEffect() || buffScale>1);
        }
    }

    /// <summary>
    /// Ratios outside [0,1], such as the -1 from a missed hit, are ignored; below 0.4 selects left,
    /// below 0.6 center, otherwise right, so 0.75 selects group 2. Requires SetFarm's load to have
    /// filled m_ParticleGroup.
    /// </summary>
    public void TryPlayHitPlantFx(float hori_ratio)
    {
        if (hori_ratio < 0 || hori_ratio > 1)
        {
            return;
        }
        int fx_index = 1;
        if (hori_ratio < 0.4f)
        {
            fx_index = 0;
        }
        else if (hori_ratio < 0.6f)
        {
            fx_index = 1;
        }
        else
        {
            fx_index = 2;
        }
        // The 0.2 s timer is refreshed by each hit, so the effect keeps playing while hits
        // continue.
        m_ParticleGroup[fx_index].remainFxTime = 0.2f;
        TryPlayCutSFX();
    }

    /// <summary>
    /// Returns whole packs and keeps the remainder; e.g. current 90, value 230, max 100 gives 320,
    /// so 3 rewards and 20 left.
    /// </summary>
    public int AddGrassToPackage(float value)
    {
        int rewards = 0;
        m_curPackValue += value;
        if (m_curPackValue >= m_maxPackValue)
        {
            rewards = Mathf.FloorToInt(m_curPackValue / m_maxPackValue);
            if (rewards > 0)
            {
                m_curPackValue -= m_maxPackValue * rewards;
            }
        }
        return rewards;
    }

    private float nextSFXCD = 0.0f;

    // Update is called once per frame
    void Update()
    {
        UpdateReaperLogic();
    }

    public virtual void OnGUIBase()
    {
        if (zUtils.g_showOnGUI_DebugInfo)
        {
            int w = Screen.width, h = Screen.height;
            Vector3 point = Camera.main.WorldToScreenPoint(transform.position);
            // Screen y is flipped because WorldToScreenPoint counts from the bottom while GUI
            // counts from the top.
            GUI.Label(new Rect(point.x, h - point.y, 200, 200),
                string.Format("{0}(m/s)-{1:N2}/{2:N2}\n",
                    GetCurSpeedMax(),
                    m_curPackValue,
                    m_maxPackValue));
        }
    }

    /// <summary>
    /// Clearing particleFxPath makes a later SetFarm reload the effects; the reaper's own object is
    /// destroyed afterwards.
    /// </summary>
    public void CleanUp()
    {
        particleFxPath = "";
        foreach (var pg in m_ParticleGroup)
        {
            pg?.CleanUp();
        }
        mModelLoader.ReleaseModels();
        if (gameObject != null)
        {
            zUtils.DestroyGameObject(gameObject);
        }
    }

    /// <summary>
    /// Once the changed parts finish loading, mBC becomes the first BoxCollider on a part root, and
    /// then cb runs.
    /// </summary>
    public virtual void SetModel(string body, string blade, string wheel, System.Action cb)
    {
        mModelLoader.SetModelInner(body, blade, wheel, transform, () => 
        {
            mBC = mModelLoader.GetBladeCB(); cb?.Invoke();
        });
    }

    public float GetBodyWidth()
    {
        // Used as the margin kept from each plot edge in GetNextMovePos.
        return 0.5f * transform.localScale.x;
    }
    
    public void SetMoveSpeedBase(float moveSpeedBase)
    {
        m_MoveSpeedBase = moveSpeedBase;
    }

    public float GetMoveSpeedBase()
    {
        return m_MoveSpeedBase;
    }


    /// <summary>
    /// Path of the loaded cut effect; empty means none is loaded.
    /// </summary>
    public string particleFxPath = "";

    /// <summary>
    /// Indexed as 0 left, 1 center, 2 right, matching the effect offsets and hit buckets.
    /// </summary>
    protected ParticleGroup[] m_ParticleGroup = new ParticleGroup[3]; //left center right
    const int MODEL_PATH_NUM = 3;

    /// <summary>
    /// One model piece; path is recorded even when the load returns null, so the same path is not
    /// requested again.
    /// </summary>
    public class ModelPartInfo
    {
        public GameObject go;
        public string path;
        public zModelControl control;

        public bool ShouldLoad(string newPath)
        {
            return path != newPath;
        }

        public void LoadResource(string newPath, Transform parent, System.Action cb)
        {
            if (ShouldLoad(newPath))
            {
                // The old instance is destroyed and its resource released before the replacement
                // loads.
                CleanUp();
                zResourceManager.Instance.LoadSync(newPath, obj =>
                {
                    path = newPath;
                    if (obj != null)
                    {
                        go = Object.Instantiate(obj, parent, false) as GameObject;
                        go.transform.localPosition = Vector3.zero;
                        control = go.GetComponent<zModelControl>();
                    }
                    cb?.Invoke();
                });
            }
        }

        public void CleanUp()
        {
            if (go != null)
            {
                zUtils.DestroyGameObject(go);
            }
            if (path != null && path.Length > 0)
            {
                zResourceManager.Instance.ReleaseResource(path);
            }
        }
    }

    /// <summary>
    /// Holds three parts in the order body, blade, wheel.
    /// </summary>
    public class ReaperModelLoader
    {
        ModelPartInfo[] m_modelParts = new ModelPartInfo[MODEL_PATH_NUM];
        public ReaperModelLoader()
        {
            for (int i = 0; i < m_modelParts.Length; i++)
            {
                m_modelParts[i] = new ModelPartInfo();
            }
        }

        string[] path_to_load = new string[MODEL_PATH_NUM];

        /// <summary>
        /// Checks part roots in body, blade, wheel order and returns the first BoxCollider found.
        /// </summary>
        public BoxCollider GetBladeCB()
        {
            BoxCollider ret = null;
            for (int i = 0; i < m_modelParts.Length; i++)
            {
                if (ret == null)
                {
                    var go = m_modelParts[i].go;
                    if (go != null)
                    {
                        ret = go.GetComponent<BoxCollider>();
                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// Changed parts are counted first so cb fires once the last changed part finishes; e.g. if
        /// only the blade path differs, needChange is 1 and cb follows that single load.
        /// </summary>
        public void SetModelInner(string body, string blade, string wheel, Transform parent, System.Action cb)
        {
            int needChange = 0;
            path_to_load[0] = body;
            path_to_load[1] = blade;
            path_to_load[2] = wheel;
            for (int i = 0; i < m_modelParts.Length; i++)
            {
                if (m_modelParts[i].ShouldLoad(path_to_load[i]))
                {
                    needChange++;
                }
            }
            int loaded = 0;
            for (int i = 0; i < m_modelParts.Length; i++)
            {
                m_modelParts[i].LoadResource(path_to_load[i], parent, () =>
                {
                    loaded++;
                    if (loaded == needChange)
                    {
                        cb?.Invoke();
                    }
                });
            }
        }

        public void ReleaseModels()
        {
            for (int i = 0; i < m_modelParts.Length; i++)
            {
                var part = m_modelParts[i];
                // Parts without an instance are skipped, so their recorded resource is not
                // released here.
                if (part != null && part.go != null)
                {
                    part.CleanUp();
                }
            }
        }

        /// <summary>
        /// Sets the value on every part that has a zModelControl.
        /// </summary>
        public void SetBladeSpeed(float speed)
        {
            for (int i = 0; i < m_modelParts.Length; i++)
            {
                var mp = m_modelParts[i];
                if (mp.control)
                {
                    mp.control.bladeSpeed = speed;
                }
            }
        }

        public void SetWheelSpeed(float speed)
        {
            for (int i = 0; i < m_modelParts.Length; i++)
            {
                var mp = m_modelParts[i];
                if (mp.control)
                {
                    mp.control.moveSpeed = speed;
                }
            }
        }
    }

    ReaperModelLoader mModelLoader = new ReaperModelLoader();

    /// <summary>
    /// Volume is the table value as a percentage times the setting, e.g. 80 and 0.5 give 0.4;
    /// TryPlayCutSFX sets cut volumes again when it plays.
    /// </summary>
    public void UpdateSFXVolume()
    {
        // 获取农场自动跑动音效volume
        var soundInfo = zData.GetSoundInfo(zUserData.Instance.GetReaperMoveSound(zGameLogic.Instance().GetCurFarmID()));
        float vol = (float)soundInfo.volume / 100 * zUserData.Instance.setting_sfx;
        foreach (var source in mAudioSourceList)
        {
            source.volume = vol;
        }

        if (mMoveSound != null)
        {
            mMoveSound.volume = vol;
        }
        if (mHitSound != null)
        {
            mHitSound.volume = vol;
        }
    }

    /// <summary>
    /// Each idle source loads the farm's cut clip under "sound/"; the cooldown set after the first
    /// play makes the other source wait while it is positive.
    /// </summary>
    public void TryPlayCutSFX()
    {
        foreach (var source in mAudioSourceList)
        {
            if (!source.isPlaying && nextSFXCD <= 0)
            {
                // 获取农场音效id
                var soundInfo = zData.GetSoundInfo(zUserData.Instance.GetReaperCutSound(zGameLogic.Instance().GetCurFarmID()));
                var clip = Resources.Load<AudioClip>("sound/" + soundInfo.res);  
                source.clip = clip;
                source.loop = false;
                source.volume = (float)soundInfo.volume / 100 * zUserData.Instance.setting_sfx;
                source.Play();
                nextSFXCD = zConfig.fix_reaper_cut_sfx_cd;
            }
        }
    }

    /// <summary>
    /// Forwards to the virtual OnGUIBase so subclasses can change the debug drawing.
    /// </summary>
    private void OnGUI()
    {
        OnGUIBase();
    }
}
