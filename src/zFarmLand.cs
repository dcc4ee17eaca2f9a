/*
 * Runs one farm scene: a square grid of plant records inside plantRect is cut each frame by host,
 * auto or fake reapers. Each cut raises a local plant counter that yields bags and boxes, and
 * boxes fill a 500-slot stack of 5 layers of 10 by 10 that workers empty into transporters. Start
 * reads the farm ID and plant amount, registers event handlers through mCleaner and loads the
 * plant prefab, whose callback runs UpdateWithUserData; until that runs, Update skips plant and
 * box work because mListPlantData and packageTemplObj are still null. Plants and boxes are drawn
 * with Graphics.DrawMeshInstanced from one shared matrix buffer, and 6 by 6 frustum cells hide
 * off-screen plants. BeforeExitScene writes plant states, auto reaper poses and buff placements to
 * a per-farm binary file that TryLoadPlantLayout reads on the next entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class zFarmLand : zSceneMap
{
    /// <summary>
    /// Stages of a worker serving one transporter; GetWorkerTargetPos turns each stage into a scene
    /// point, and GOTO_TRANS and LOADING share the same point.
    /// </summary>
    public enum Work_Step
    {
        READY,
        GOTO_PACKAGE,
        GOTO_TRANS,
        LOADING,
    }

    /// <summary>
    /// Yaw values for randomly placed reapers, so each random placement faces one of the four
    /// diagonals of the farm's local axes.
    /// </summary>
    private static float[] arr_angles = new float[] { 45f, 135f, 225f, 315f };

    /// <summary>
    /// World-space corners of one auto reaper zone; SplitAutoReaperZones builds these from
    /// autoReaperZones with transform.TransformPoint, so both lists share indices.
    /// </summary>
    public struct zWorldZone
    {
        public Vector3 minWorld;
        public Vector3 maxWorld;
    }

    /// <summary>
    /// Time of the last accepted buff popup, taken from zTimeUtil.GetNowUtcTime; 0 means none yet,
    /// which lets the first popup through at once.
    /// </summary>
    private double _lastBuffInfoTime = 0;
    private double _lastBuffActiveTime = 0;

    /// <summary>
    /// Capacity of m_TempMatrix and the largest instance count passed to one
    /// Graphics.DrawMeshInstanced call, which Unity limits to 1023.
    /// </summary>
    private const int MAX_INDEX_IN_BATCH = 1023;
    /// <summary>
    /// Slot index i in mAllBoxSlots sits on layer i / 100; ArrangeBoxes and GetBoxEmptyPos split
    /// the remainder into row (remainder % 10) and column (remainder / 10).
    /// </summary>
    private const int c_max_boxNum = 500;   // 外箱上限
    private const int fix_pile_row = 10;     // 固定堆积方式
    private const int fix_pile_col = 10;
    private const int numOneLayer = fix_pile_col * fix_pile_row;     // 一层有100箱
    private const int max_layers = c_max_boxNum / numOneLayer;   // 一共堆积5层
    private GameObject m_Fx_Cangkujinggao;

    private static Material mat = null;
    private int m_FarmID = 0;
    public int FarmID
    {
        get { return m_FarmID; }
    }
    // 草地占地范围
    [TooltipAttribute("生成草地的范围")]
    public Rect plantRect = new Rect(10, 10, 100, 100);

    [TooltipAttribute("随机范围")]
    public float random_in_gap;

    // 卡车从出入口行驶到装卸区的坐标
    [TooltipAttribute("卡车数据")]
    public zTransporterData[] mTransporters;

    [TooltipAttribute("植物的prefab")]
    //植物的prefab
    public GameObject plantObj;
    //包裹的prefab
    private GameObject packageTemplObj;
    [TooltipAttribute("Billboard")]
    public bool IsBillboard = false;

    /// <summary>
    /// Scratch buffer shared by the plant draw in UpdatePlants and the box draw in UpdatePackages;
    /// Update runs them one after the other and each resets its batch count after every flush, so
    /// their contents never mix.
    /// </summary>
    private Matrix4x4[] m_TempMatrix = null;

    // 包裹堆放范围
    [TooltipAttribute("包裹堆放范围")]
    public Vector3 packZoneMin = new Vector3(0f, 0f, 0f); // 对角，这个是左下角
    [TooltipAttribute("包裹堆放范围")]
    public Vector3 packZoneMax = new Vector3(1f, 1f, 1f); // 这个是右上角
    
    /// <summary>
    /// Plant resistance read in Start; UpdatePlants passes it to SetSlow on the host reaper for
    /// each plant that reaper cuts.
    /// </summary>
    float m_SlowValue;
    // 木工
    private zWorker[] mWorkers = new zWorker[zConfig.fix_transporter_count];

    /// <summary>
    /// Set while a buff info popup is queued or open, so a second pickup cannot queue another
    /// popup; either popup callback clears it.
    /// </summary>
    bool m_forbidBuffDouble = false;

    // 主角
    public zHostReapter mHostReaper = null;
    /// <summary>
    /// One zBuffObj per BUFF_TYPE in enum order; list index i is cast to BUFF_TYPE wherever a buff
    /// takes effect, and the saved layout stores buffs in the same order.
    /// </summary>
    List<zBuffObj> mBuffObjs=new List<zBuffObj>();
    bool bUsingInstance = true;                 // 使用Graphics.DrawMeshInstanced多次绘制
    bool bUsingCulling = true;                  // 使用BoundingBox剔除法降低城市级别的性能开销

    List<zReaperBase> mReapers = new List<zReaperBase>();   // 所有的收割机都存在这里（包括自动与手动）
    /// <summary>
    /// Auto reapers keyed by their index in GetSubReapers; every entry is also in mReapers, so a
    /// removal must update both collections, as UpdateAutoReapers does.
    /// </summary>
    Dictionary<int, zAutoReaper> mAutoReapers = new Dictionary<int, zAutoReaper>();
    /// <summary>
    /// Equal strips of plantRect along x, rebuilt by SplitAutoReaperZones whenever the number of
    /// active auto reapers changes the strip count.
    /// </summary>
    [HideInInspector]
    public List<Rect> autoReaperZones = new List<Rect>(4);
    [HideInInspector]
    public List<zWorldZone> autoReaperWorldZones = new List<zWorldZone>(4);


    /// <summary>
    /// Holds every event handler that Start registers; CleanUp calls DisposeCleaner on it.
    /// </summary>
    zUtils.zCleaner mCleaner = new zUtils.zCleaner();
    // 堆积着所有箱子对象
    zSceneBoxDisplayData[] mAllBoxSlots = new zSceneBoxDisplayData[c_max_boxNum];
    /// <summary>
    /// Pool of retired box records; RequestBoxData reuses them oldest first before allocating, and
    /// AddToDeadListByIndex stops adding once the pool holds 500.
    /// </summary>
    List<zSceneBoxDisplayData> mListDeadBoxes = new List<zSceneBoxDisplayData>();

    // 行数×列数就是整个空间需要生成的草地数量
    int m_row_counts = 70;
    /// <summary>
    /// Start overwrites both counts with the floor of the square root of the farm's plant amount,
    /// e.g. 5000 gives 70 by 70, so 4900 plants.
    /// </summary>
    int m_col_counts = 70;

    /// <summary>
    /// Boxes reserved by the FETCHING_BOX handler in Start; the box_taken_by_worker handler
    /// dequeues one per event, so the two must stay paired or that handler logs that the queue is
    /// empty.
    /// </summary>
    Queue<zSceneBoxDisplayData> m_ReadyToRemoveQueue = new Queue<zSceneBoxDisplayData>();

    // 不在摄像机Frustum内的grid索引
    Dictionary<int, bool> m_InvisibleGrid = new Dictionary<int, bool>();

    Transform mPlantRoot;
    /// <summary>
    /// One record per plant in row-major order; null until GeneratePlantsWithLBPosAndRTPos runs,
    /// and UpdatePlants returns early while it is null.
    /// </summary>
    zPlantData[] mListPlantData;
    MaterialPropertyBlock mpb;

    // 草地分组数量
    private const int grid_num_w = 6;
    private const int grid_num_h = 6;
    /// <summary>
    /// 36 culling cells, indexed row * 6 + column with rows along z; built only when bUsingCulling
    /// is set.
    /// </summary>
    Bounds[] mGridBounds;
    private const float s_lean_influence_dist_sq = 100f;

    #region 收割全部数据
    List<zFakeReaper> mFakeReapers = new List<zFakeReaper>();   // 假的收割机，用来收割全部的时候制造演出效果，收割时参照
    long m_BoxesBeforeReapAll = 0;          // 收割全部前有多少箱子
    #endregion

    /// <summary>
    /// Returns the live dictionary, so callers see later additions and removals.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, zAutoReaper> AutoReapers {
        get {
            return mAutoReapers;
        }
    }

    /// <summary>
    /// Looks only at the first layer, scanning slots 99 down to 0, so boxes on upper layers do not
    /// change the row count.
    /// </summary>
    void GetFarRowCount(out int row)
    {
        for (int i = numOneLayer-1; i >= 0; i--)
        {
            if (mAllBoxSlots[i] != null)
            {
                // This counts the rows up to the highest filled slot in the first layer. For
                // example, slot 34 gives 34/10+1 = 4 and slot 0 gives 1. It returns 0 when the
                // layer is empty.
                row = i / fix_pile_row + 1;
                return;
            }
        }
        row = 0;
    }

    /// <summary>
    /// dir points from the turning point to the stop point. READY therefore targets one unit past
    /// the stop along the transporter's approach, and GOTO_TRANS and LOADING target 0.7 units past
    /// it plus 0.1 along Vector3.back.
    /// </summary>
    public Vector3 GetWorkerTargetPos(int iTransporter, Work_Step nWorkStep)
    {
        Vector3 posStopCenterInScene = mTransporters[iTransporter].stopPosInScene;
        Vector3 posTurning = mTransporters[iTransporter].posTurning;
        Vector3 dir = (posStopCenterInScene - posTurning).normalized;
        switch (nWorkStep)
        {
            case Work_Step.READY:
                return posStopCenterInScene + dir;
            case Work_Step.GOTO_PACKAGE:
                // Each filled row moves the target toward packZoneMin.x. With 4 rows the ratio is
                // 1 − 4/10 = 0.6, giving packZoneMin.x plus 60% of the zone width; with an empty
                // first layer the ratio is 1, giving packZoneMax.x. y is 0 and z stays at the
                // stop's z.
                int row = 0;
                GetFarRowCount(out row);
                float ratio = 1f - (float)row/fix_pile_row;
                float gap = (packZoneMax.x - packZoneMin.x) * ratio;
                return new Vector3(packZoneMin.x + gap, 0, posStopCenterInScene.z);
            case Work_Step.GOTO_TRANS:
            case Work_Step.LOADING:
                return posStopCenterInScene + dir * 0.7f + (Vector3.back * 0.1f);
            default:
                return posStopCenterInScene + dir;
        }
    }
    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the index runs 0 to 3 and every
    /// angle can be picked.
    /// </summary>
    float _45DegreeRandomEulerY()
    {
        return arr_angles[UnityEngine.Random.Range(0, arr_angles.Length)];
    }

    // 收割机进入该地块
    //////////////////////////////////////
    public void AddReaper(zReaperBase reaper, bool bRandom)
    {
        // The reaper is registered in every case; bRandom only adds placement at a random local
        // point inset by twice the body width from each plantRect edge, plus a random diagonal
        // yaw.
        mReapers.Add(reaper);
        if (bRandom)
        {
            //引发问题预设值不对所以用2表示
            float bodyWidth = reaper.GetBodyWidth();
            float x = UnityEngine.Random.Range(plantRect.min.x + bodyWidth * 2, plantRect.max.x - bodyWidth * 2);
            float z = UnityEngine.Random.Range(plantRect.min.y + bodyWidth * 2, plantRect.max.y - bodyWidth * 2);

            reaper.transform.localPosition = new Vector3(x, 0, z);
            reaper.transform.localEulerAngles = new Vector3(0, _45DegreeRandomEulerY(), 0);     
        }
    }
    /// <summary>
    /// Only empties the two collections; unlike CleanUp, it calls no CleanUp on the reapers.
    /// </summary>
    public void ClearReaper()
    {
        mReapers.Clear();
        mAutoReapers.Clear();
    }
    /// <summary>
    /// Returns the live list that UpdatePlants iterates for cutting, so changes made by callers
    /// affect the next frame's hit tests.
    /// </summary>
    public List<zReaperBase> GetReapers()
    {
        return mReapers;
    }
    public zPlantData[] GetPlantDatas()
    {
        return mListPlantData;
    }

    #region 初始化

    // 在给定矩形区域生成植物
    void GeneratePlantsWithLBPosAndRTPos(Vector3 LBPos, Vector3 RTPos)
    {
        // Plants sit at the cell centers of an even grid between LBPos and RTPos, jittered on x
        // and z by up to random_in_gap × cell width. With a 100-wide rect and 70 columns each cell
        // is about 1.43 wide, so random_in_gap 0.2 allows about ±0.29.
        float range_width = RTPos.x - LBPos.x;      // 矩形宽度
        float range_height = RTPos.z - LBPos.z;     // 矩形高度
        float gap_width = range_width / m_col_counts;      // 横向每个格子间需要加入到x值的间距
        float gap_height = range_height / m_row_counts;    // 纵向每个格子间需要加入到z值的间距

        // Reuses an existing Plants child, so repeated calls do not add a second root.
        mPlantRoot = transform.Find("Plants");
        if (mPlantRoot == null)
        {
            GameObject _rootObj = new GameObject("Plants");
            _rootObj.transform.SetParent(transform, false);
            mPlantRoot = _rootObj.transform;
        }
        // 草地分组开始
        //============================

        float _groupWidth = (RTPos.x - LBPos.x) / grid_num_w;
        // Culling cells split the same rectangle 6 by 6; a 100 by 100 rect gives cells about 16.67
        // on a side.
        float _groupHeight = (RTPos.z - LBPos.z) / grid_num_h;
    
        if (bUsingCulling)
        {
            // Each cell bound is centered at y 0 with height 1, so plants at y 0 fall inside the
            // box that is tested against the camera frustum.
            mGridBounds = new Bounds[grid_num_w * grid_num_h];
            for (int i = 0; i < grid_num_h; i++)
            {
                for (int j = 0; j < grid_num_w; j++)
                {
                    float x = LBPos.x + 0.5f * _groupWidth + j * _groupWidth;
                    float z = LBPos.z + 0.5f * _groupHeight + i * _groupHeight;
                    mGridBounds[i * grid_num_w + j] = new Bounds(new Vector3(x, 0, z),
                                                                            new Vector3(_groupWidth, 1, _groupHeight));
                }
            }
        }
        //===========================
        // 草地分组结束

        float _rebirthCD = zUserData.Instance.GetPlantRebirthCD(m_FarmID);
        mListPlantData = new zPlantData[m_row_counts * m_col_counts];
        // Jitter is scaled by cell width on both axes, also on z, where the cell height may
        // differ.
        float _rand = this.random_in_gap * gap_width;
        for (int i = 0; i < m_row_counts; i++)
        {
            for (int j = 0; j < m_col_counts; j++)
            {
                zPlantData _data = new zPlantData();
                _data.SetRebirthCD(_rebirthCD, 0f);
                _data.SetState(zPlantData.PLANT_STATE.NORMAL, 0, 0);

                // 保证草坪边缘不随机
                float _new_rand = _rand;
                if (i == 0 || i == m_row_counts - 1 || j == 0 || j == m_col_counts - 1)
                    _new_rand = 0f;
                float x = LBPos.x + gap_width / 2 + j * gap_width + UnityEngine.Random.Range(-_new_rand, _new_rand);
                float z = LBPos.z + gap_height / 2 + i * gap_height + UnityEngine.Random.Range(-_new_rand, _new_rand);
               
                //草地分组
                //============
                int _locat_x = (int)((x - LBPos.x) / _groupWidth);
                // The cell is taken from the jittered position. Example with LBPos x and z at 10
                // and 16.67-wide cells: x 50 and z 85 give column 2 and row 4, so belong_grid is 4
                // * 6 + 2 = 26.
                int _locat_z = (int)((z - LBPos.z) / _groupHeight);
                _data.belong_grid = _locat_z * grid_num_w + _locat_x;
                //=============

                var pos = new Vector3(x, 0, z);
                _data.m_Position = pos;
                // Each plant's base size is the prefab's x scale times a random factor from 0.9 to
                // 1.1; m_Scale starts equal to it.
                _data._initSize = plantObj.transform.localScale.x * UnityEngine.Random.Range(0.9f, 1.1f);
                _data.m_Scale = _data._initSize;
                // m_row_counts and m_col_counts are equal after Start, so i * m_row_counts + j
                // matches the row-major layout and fills each slot once.
                mListPlantData[i * m_row_counts + j] = _data;

                // Only without instancing does each plant get its own GameObject under the Plants
                // root; otherwise UpdatePlants draws the records directly.
                if (!bUsingInstance)
                {
                    GameObject _obj = GameObject.Instantiate<GameObject>(plantObj);
                    _obj.transform.position = pos;
                    _obj.transform.localEulerAngles = _data.m_EulerAngles;
                    _obj.transform.localScale = Vector3.one * _data._initSize;
                    _obj.transform.SetParent(mPlantRoot, false);
                    _data.realObjectInScene = _obj.transform;
                }
            }
        }
    }

    /// <summary>
    /// Reuses a zWorker already on the prefab or adds one, then binds it to this farm and
    /// transporter index through SetID.
    /// </summary>
    zWorker TryPrepareWorker(GameObject obj, int ID)
    {
        zWorker ret = obj.GetComponent<zWorker>();
        if (ret == null)
            ret = obj.AddComponent<zWorker>();
        ret.SetID(this, ID);
        return ret;
    }

    /// <summary>
    /// Refreshes only transporters whose index is below the user's transporter count. For each one
    /// without a worker it adds a click collider named by index and loads that index's worker
    /// prefab. mWorkers[i] is set inside the load callback, so it stays null until the callback
    /// runs.
    /// </summary>
    void UpdateTransportersWithUserData()
    {
        if (mTransporters != null)
        {
            List<zUserData.TRANSPORTOR> transportors;
            zUserData.Instance.GetTransporters(m_FarmID, out transportors);
            for (int i = 0; i < mTransporters.Length; i++)
            {
                zTransporterData _data = mTransporters[i];
                if (i < transportors.Count)
                {
                    mTransporters[i].UpdateWithUserData(m_FarmID, i, transform);
                    if (mWorkers[i] == null)
                    {
                        //目前只有可点击的卡车有
                        zUtils.AddClickCollider(mTransporters[i].GetObjInScene().transform, "TransClick_" + i);

                        zResourceManager.Instance.LoadSync(zUserData.Instance.GetWorkerPath(i), delegate (UnityEngine.Object o){
                            GameObject _obj = UnityEngine.Object.Instantiate(o) as GameObject;
                            _obj.transform.SetParent(transform, false);
                            zWorker _worker = TryPrepareWorker(_obj, i);
                            mWorkers[i] = _worker;
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates the host reaper only when user data places it in this farm, and logs an error and
    /// returns if one already exists. It is registered through AddReaper with random placement
    /// before SetFarm, and the camera then jumps to its spot.
    /// </summary>
    void UpdateHostReaperWithUserData()
    {
        if (zUserData.Instance.host_reaper_in_farmId == m_FarmID)
        {
            if (mHostReaper != null)
            {
                //主力收割机未释放!
                Debug.LogError("not released!!");
                return;
            }

            GameObject ret = new GameObject("HostReaper");
            mHostReaper = ret.AddComponent<zHostReapter>();
            mHostReaper.UpdateHostAutoOrManually();
            mHostReaper.RefreshMoveSpeedBase();
            AddReaper(mHostReaper, true);
            zUtils.AddClickCollider(ret.transform, "HostReaperClick");
            mHostReaper.SetFarm(this);

            mHostReaper.RefreshModel(()=> { });

            zFollowCamera.Instance.FastSetPos(mHostReaper.gameObject.transform.position);
        }
    }
    
    /// <summary>
    /// Forwards the volume refresh to every reaper and every transporter entry.
    /// </summary>
    public void UpdateSFXVolume()
    {
        foreach (zReaperBase item in mReapers)
        {
            item.UpdateSFXVolume();
        }
        foreach (zTransporterData item in mTransporters)
        {
            item.UpdateSFXVolume();
        }
    }
    
    /// <summary>
    /// True whenever a host reaper exists afterward, including when one already existed and
    /// UpdateHostReaperWithUserData only logged an error.
    /// </summary>
    public bool TrySummonHostReaper()
    {
        UpdateHostReaperWithUserData();
        return mHostReaper != null;
    }

    /// <summary>
    /// Makes the first N slots READY boxes and empties all higher slots, where N is the saved box
    /// count, then recomputes positions. For 230 boxes, slots 0–229 are filled (two full layers and
    /// 30 on the third) and 230–499 are set null; counts over 500 fill every slot. Emptied slots
    /// are not added to the dead pool.
    /// </summary>
    public void UpdateBoxWithUserData()
    {
        zUserData.FarmData fd = zUserData.Instance.GetFarmData(m_FarmID);
        if (fd != null)
        {
            // Resets the local counter read by GetBoxCnt and GetBagCnt; UpdatePlants adds one per
            // cut plant from here on.
            m_FakeCurrentPlant = fd.cur_storage;
            int act_box_cnt = zUserData.Instance.GetBoxCountInFarm(m_FarmID);       // 相当于数目
            // A negative count leaves the slots untouched and skips ArrangeBoxes.
            if (act_box_cnt >= 0)
            {
                for (int i = 0; i < c_max_boxNum; i++)
                {
                    if (i < act_box_cnt)
                    {
                        if (mAllBoxSlots[i] == null)
                            mAllBoxSlots[i] = RequestBoxData();
                        mAllBoxSlots[i].State = zSceneBoxDisplayData.SCENEBOX_STATE.READY;
                    }
                    else
                    {
                        if (mAllBoxSlots[i] != null)
                            mAllBoxSlots[i] = null;
                    }
                }
                ArrangeBoxes();
            }
        }

        // 仓库警告特技检测
        UpdateCangkujinggao();
    }

    /// <summary>
    /// Each sub-reaper slot with lv &gt; 0 and rest == 0 gets a zAutoReaper, created the first time
    /// and registered in mReapers and mAutoReapers, and has its move speed refreshed. Any other
    /// slot that has an existing reaper has it removed from both collections and cleaned up.
    /// SetFarm runs for new reapers and, when the zone split changed, for every active one.
    /// </summary>
    private void UpdateAutoReapers(bool bAdd)
    {
        // Zones are rebuilt first so SetFarm below sees the new strips; the return value decides
        // whether existing reapers are bound again.
        bool bReset = SplitAutoReaperZones();

        zUserData.AUTO_REAPER[] vSubReapers = zUserData.Instance.GetSubReapers(m_FarmID);
        for (int i = 0; i < vSubReapers.Length; i++)
        {
            zUserData.AUTO_REAPER _auto = vSubReapers[i];
            if (_auto.lv > 0 && _auto.rest == 0)
            {
                zAutoReaper target_ap;              // 决定是不是new的添加的收割机直接使用new时直接玩家就能看到了
                bool toInit = bReset;
                if (mAutoReapers.ContainsKey(i))
                {
                    target_ap = mAutoReapers[i];
                }
                else
                {
                    // Names run from AutoReaper1, one more than the slot index.
                    GameObject obj = new GameObject("AutoReaper" + (i + 1).ToString());
                    target_ap = obj.AddComponent<zAutoReaper>();
                    target_ap.workingMode = zUserData.REAPER_WORK_STATE.Working_Auto;
                    AddReaper(target_ap, false);
                    mAutoReapers.Add(i, target_ap);

                    zUtils.AddClickCollider(obj.transform, "AutoReaperClick").center = Vector3.up * 0.5f;
                    target_ap.SetModel(zUserData.Instance.GetAutoReaperPath(i), "", "", delegate ()
                    {
                    });

                    // Only the host_auto_number_change handler passes true, so the camera jumps to
                    // a reaper just created in response to that event.
                    if (bAdd)
                    {
                        zFollowCamera.Instance.FastSetPos(target_ap.gameObject.transform.position);
                    }

                    toInit = true;
                }
                if (toInit)
                {
                    target_ap.SetFarm(this, i);
                }
				float _speed;
                zUserData.Instance.GetAutoReaperSpeed(zGameLogic.Instance().GetCurFarmID(), i, out _speed);
				target_ap.SetMoveSpeedBase(_speed);

            }
            else
            {
                // The foreach breaks right after Remove, so the enumerator is never advanced over
                // the changed list.
                if (mAutoReapers.ContainsKey(i))
                {
                    zReaperBase rp = mAutoReapers[i];
                    foreach (zReaperBase item in mReapers)
                    {
                        if (item == rp)
                        {
                            mReapers.Remove(item);
                            break;
                        }
                    }

                    mAutoReapers.Remove(i);
                    rp.CleanUp();
                }
            }
        }
    }

    /// <summary>
    /// Splits plantRect into equal strips along x. Fewer than 4 active sub-reapers give one strip;
    /// otherwise the strip count is half the reaper count rounded down, so 4–5 give 2 and 6–7 give
    /// 3. It returns false without touching either zone list when the strip count is unchanged.
    /// </summary>
    bool SplitAutoReaperZones()
    {
        zUserData.AUTO_REAPER[] vSubReapers = zUserData.Instance.GetSubReapers(m_FarmID);
        int availableAutoReaperCount = 0;
        for (int i = 0; i < vSubReapers.Length; i++)
        {
            zUserData.AUTO_REAPER _auto = vSubReapers[i];
            if (_auto.lv > 0 && _auto.rest == 0)
            {
                availableAutoReaperCount = availableAutoReaperCount + 1;
            }
        }

        // 格子数
        int gridCount;
        if (availableAutoReaperCount < 4)
        {
            gridCount = 1;
        }
        else
        {
            gridCount = availableAutoReaperCount / 2;
        }

        if (autoReaperZones.Count == gridCount)
        {
            return false;
        }

        autoReaperZones.Clear();
        // Example: plantRect at x 10 with width 90 and 3 strips gives strips 30 wide starting at
        // 10, 40 and 70, each the full rect height.
        float gridWidth = plantRect.width / gridCount;
        for (int i = 0; i < gridCount; i++)
        {
            autoReaperZones.Add(new Rect(plantRect.x + i * gridWidth, plantRect.y, gridWidth, plantRect.height));
        }

        autoReaperWorldZones.Clear();
        for (int i = 0; i < gridCount; i++)
        {
            var localRect = autoReaperZones[i];
            // Corners are converted with the farm transform, so autoReaperWorldZones reflect its
            // position, rotation and scale at the time of the split.
            Vector3 localMin = new Vector3(localRect.xMin, 0, localRect.yMin);
            Vector3 worldMin = transform.TransformPoint(localMin);
            localMin.Set(localRect.xMax, 0, localRect.yMax);
            Vector3 worldMax = transform.TransformPoint(localMin);
            autoReaperWorldZones.Add(new zWorldZone { minWorld = worldMin, maxWorld = worldMax});
        }

        return true;
    }

    // 是否主手动收割机在该farm工作
    public bool IsHostReaperWorkingInFarmLand()
    {
        // Requires the host to be assigned here and spawned. In auto state it counts as working
        // even when stopped; otherwise only when its real speed exceeds float.Epsilon.
        if (zUserData.Instance.host_reaper_in_farmId != m_FarmID)
            return false;
        if (mHostReaper == null)
            return false;
        if (zUserData.Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Auto)
            return true;
        return mHostReaper.GetRealMoveSpeed() > float.Epsilon;
    }

    // 这个函数相当于FarmLand的Start方法，但是只会在真正的场景准备好之后才调用，以防资源没有加载完成
    public void UpdateWithUserData()
    {
        // The package template loads only once; until it arrives, UpdatePackages draws nothing.
        if (packageTemplObj == null)
        {
            zResourceManager.Instance.LoadSync(zConfig.path_package_box, delegate (UnityEngine.Object o)
            {
                packageTemplObj = o as GameObject;
            });
        }
        //草地初始化部分，Rect作为参数传入初始化草地
        GeneratePlantsWithLBPosAndRTPos(new Vector3 ( plantRect.min.x, 0, plantRect.min.y), new Vector3( plantRect.max.x, 0, plantRect.max.y));

        // Reapers must exist before TryLoadPlantLayout below, which applies saved poses only to
        // keys already in mAutoReapers, and transporters must be set before OnAllRebirth reads
        // mTransporters.Length.
        UpdateHostReaperWithUserData();             // 更新主手动收割机
        UpdateAutoReapers(false);                   // 更新自动收割机
        UpdateTransportersWithUserData();
        UpdateBoxWithUserData();                    // 更新外箱

        // Buff objects are created before the layout load, whose buff section indexes mBuffObjs by
        // position.
        mBuffObjs.Clear();
        // One object per BUFF_TYPE below MAX_BUFF, named buff1 upward, with prefab paths ending in
        // the same number.
        for (int i = 0; i < (int)zUserData.BUFF_TYPE.MAX_BUFF; ++i)     // 3种buff
        {
            GameObject buffobj = new GameObject("buff"+(i+1));
            buffobj.transform.SetParent(transform,false);
            buffobj.transform.localPosition=Vector3.zero;
            zBuffObj _script = buffobj.AddComponent<zBuffObj>();
            mBuffObjs.Add(_script);
            zResourceManager.Instance.LoadSync("models/buff/BuffPrefab"+(i+1), delegate (UnityEngine.Object o)
            {
                GameObject _obj = UnityEngine.Object.Instantiate(o) as GameObject;
                _obj.transform.SetParent(buffobj.transform,false);
                _obj.transform.localPosition=Vector3.zero;
            });
        }
        // Without a saved layout, OnAllRebirth places the buffs from scratch.
        if(TryLoadPlantLayout() == false)
        {
            OnAllRebirth();
        }
        zUtils.AddClickCollider(transform, "BoxClick").center = (packZoneMin + packZoneMax) / 2;
        
        // farm_ready is raised last, after plants, reapers, boxes and buffs exist.
        zEventManager.Instance.RaiseEvent(zEventManager.farm_ready, null);
    }
    #endregion

    zSceneFactory mFactoryLogic;
    /// <summary>
    /// Needs an Animator among the children; the zSceneFactory component is added to that
    /// Animator's object.
    /// </summary>
    void Start()
    {
        Animator factoryAnimator = transform.GetComponentInChildren<Animator>();
        mFactoryLogic = factoryAnimator.gameObject.AddComponent<zSceneFactory>();
        // Farm IDs are used as 1-based indexes into the zConfig path arrays below, so the ID must
        // be at least 1.
        m_FarmID = zGameLogic.Instance().GetCurFarmID();       // 当前进入的农场ID
        if(m_FarmID >= 5)
        {
            //5号以上地块较大，相机需要移动到更远位置
            range_hori.Set(-14f, 8f);
            range_vert.Set(-8f, 16f);
            zFollowCamera.Instance.SetNearFar(zConfig.camera_z_dist_farm, zConfig.camera_z_far_in_farm_large);
        }
        else
        {
            zFollowCamera.Instance.SetNearFar(zConfig.camera_z_dist_farm, zConfig.camera_z_far_in_farm);
        }
        m_SlowValue = zUserData.Instance.GetPlantResis(m_FarmID);
        int plantAmount = zUserData.Instance.GetFarmPlantAmount( m_FarmID);     // 这个囤积地块拥有的养分数量
        // The grid is square: an amount of 5000 gives 70 columns and 70 rows, and the remainder is
        // dropped.
        m_col_counts = (int)Math.Sqrt(plantAmount);
        m_row_counts = m_col_counts;

        if (mFactoryLogic)
        {
            mFactoryLogic.ChoosePlantInBoxModel(zConfig.path_factory_deco_model[m_FarmID - 1]);
            mFactoryLogic.TryLoadSceneFx();
        }

        string path_plant = zConfig.path_scene_plants[m_FarmID - 1];
        // Plant generation and UpdateWithUserData wait for this prefab load, since
        // GeneratePlantsWithLBPosAndRTPos reads plantObj's scale.
        zResourceManager.Instance.LoadSync(path_plant, delegate (UnityEngine.Object o) {
            plantObj = o as GameObject;

            UpdateWithUserData();

            // Text under key 1000 + m_FarmID is inserted into the format text under key 3 and
            // flashed as a tip.
            string farm_des = zData.GetString((1000 + m_FarmID).ToString());
            zUIMan.Instance().FlashTip(string.Format(zData.GetString("3"), farm_des));


            // 新手引导
            if (mHostReaper == null || zUserData.Instance.host_reaper_cur_state != zUserData.REAPER_WORK_STATE.Working_Manually)
            {
                // Unless the host reaper exists and is in manual mode, the camera is moved to (4,
                // 0, −4).
                if (zFollowCamera.Instance != null)
                {
                    zFollowCamera.Instance.transform.position = new Vector3(4, 0, -4);
                }
            }
        });

        // Hands the oldest reserved box to the transporter's worker as its start point and retires
        // the box; an empty queue only logs an error. The transId value in the event content is
        // used as an index into mWorkers.
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.box_taken_by_worker, delegate (zEventManager.zGameEvent e)
        {
            if (m_ReadyToRemoveQueue.Count > 0)
            {
                zSceneBoxDisplayData _readyToRemove = m_ReadyToRemoveQueue.Dequeue();
                int trans_id = (int)e.content["transId"];
                if (mWorkers[trans_id] != null)
                    mWorkers[trans_id].SetBoxStartPos(_readyToRemove.pos);
                AddToDeadList(_readyToRemove);

                if (!zUserData.Instance.IsGuideFinished())
                {
                    int _trans_cap = zUserData.Instance.GetTransporterCap(m_FarmID, trans_id);
                    // During the guide, worker_final_carry fires for the box that will fill the
                    // transporter: with capacity 10 it fires when 9 are already loaded.
                    if (zUserData.Instance.GetTransporterLoadedCount(m_FarmID, trans_id) + 1 == _trans_cap)
                    {
                        zEventManager.Instance.RaiseEvent(zEventManager.worker_final_carry, null);
                    }

                }
            }
            else
            {
                Debug.LogError("no more box to deQueue");
            }
        }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_auto_number_change, delegate (zEventManager.zGameEvent e)
        {
            UpdateAutoReapers(true);
        }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_auto_changed, delegate (zEventManager.zGameEvent e)
        {
            UpdateAutoReapers(false);
        }, mCleaner);


        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_state_changed, delegate (zEventManager.zGameEvent e) {

            if (mHostReaper != null)    // 主收割机
                mHostReaper.UpdateHostAutoOrManually();
        }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_reaper_skin_changed, delegate (zEventManager.zGameEvent e) {

            if (mHostReaper != null)    // 主收割机
                mHostReaper.RefreshModel(
                    () => {
                    }
                );
        }, mCleaner);

        // For this farm, a switch to FETCHING_BOX reserves one box by marking it WAIT_TO_CARRY,
        // which FindCanBeTakenAwayBox then skips, and queues it for box_taken_by_worker. The
        // transporter is told of every state change either way.
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.transport_state_change_in_cur_scene, delegate (zEventManager.zGameEvent e) {

            int farmId = (int)e.content["farmId"];
            int transId = (int)e.content["transId"];
            if (farmId == m_FarmID)
            {
                if (zUserData.Instance.GetTransporterState(farmId, transId)
                    == zUserData.TRANSPORTOR.TRANSPORTER_STATE.FETCHING_BOX)         // 工人找箱子
                {
                    // find box can be taken away
                    zSceneBoxDisplayData boxData = FindCanBeTakenAwayBox(transId);
                    if (boxData != null)
                    {
                        boxData.State = zSceneBoxDisplayData.SCENEBOX_STATE.WAIT_TO_CARRY;
                        m_ReadyToRemoveQueue.Enqueue(boxData);
                    }
                    else
                    {
                        Debug.LogError("there is no box in farm now");
                    }
                }
                mTransporters[transId].OnTransporterStateChanged();
            }
        }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.transporter_leave, delegate (zEventManager.zGameEvent e) {
            OnTransporterLeave();
        }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.transporter_return, delegate (zEventManager.zGameEvent e) {
            OnTransporterReturn();
        }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.host_level_changed, delegate (zEventManager.zGameEvent e) {
            if(mHostReaper != null)
            {
                mHostReaper.RefreshMoveSpeedBase();
            }
        }, mCleaner);

        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.encourage_changed, delegate (zEventManager.zGameEvent e) {
            Debug.Log("encourage!");
            UpdateByEncourage();
        }, mCleaner);

        // For this farm only, plays the gain effect and floats a +money string from the
        // transporter up 2 units over 1.5 seconds.
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.sell_box_on_trans, delegate (zEventManager.zGameEvent e)
        {
            int farmId = (int)e.content["farmId"];
            if (farmId == m_FarmID)
            {
                int transId = (int)e.content["transId"];
                long _money = (long)e.content["money"];
                mTransporters[transId].PlayGainFx(true);

                Vector3 _posOnTrans = mTransporters[transId].GetObjInScene().transform.position;
                Vector3 _posToShow = _posOnTrans + Vector3.up * 2;
                zUIPateMan.Instance.PlayMoveString("+" + zUtils.FormatMoney(_money), _posOnTrans, _posToShow, 1.5f);
                zUIMan.Instance().UISound(3006);
            }
        }, mCleaner);

       

        // Removes up to count READY boxes starting from slot 499 downward, so the topmost boxes go
        // first and reserved WAIT_TO_CARRY boxes are left alone; fewer are removed if fewer are
        // READY.
        zEventManager.Instance.AddEventHandlerWithCleaner(zEventManager.encourage_take_effect_fillTrans, delegate (zEventManager.zGameEvent e)
        {
            int cnt = (int)e.content["count"];
            if (cnt > 0)
            {
                int removed_cnt = 0;
                for (int i = max_layers * numOneLayer - 1; i >= 0; i--)
                {
					zSceneBoxDisplayData _box = mAllBoxSlots [i];
					if (_box != null && _box.State == zSceneBoxDisplayData.SCENEBOX_STATE.READY) {
						AddToDeadListByIndex (i);
						++removed_cnt;
					}
                    // The count check follows each slot, so the loop stops right after the last
                    // needed removal.
                    if (removed_cnt == cnt)
                        break;
                }

                UpdateCangkujinggao();
            }
        }, mCleaner);

        if (zFollowCamera.Instance != null)
        {
            zFollowCamera.Instance.transform.position = zConfig.fix_farm_entry_cameraPos;
        }

        //地块内富翁
        string[] _des = zConfig.path_npc_human[1].Split(';');
        // Only the first ';'-separated part of the config entry is used as the prefab path; the
        // child click object gets a unit box collider on the CLICK_ENTRY layer.
        zResourceManager.Instance.LoadSync(_des[0], delegate (UnityEngine.Object o) {
            GameObject _rich = GameObject.Instantiate(o, this.transform, false) as GameObject;
            _rich.transform.position = new Vector3(1.2f, 0.04f, -5.6f);
            _rich.GetComponent<Animation>().Play("man1_idle");
            GameObject _obj = new GameObject("RichManClick");
            UnityEngine.BoxCollider _collider = _obj.AddComponent<UnityEngine.BoxCollider>();
            _obj.transform.SetParent(_rich.transform, false);
            _obj.transform.localPosition = Vector3.zero;
            _obj.layer = LayerMask.NameToLayer("CLICK_ENTRY");
            _collider.size = new Vector3(1, 1, 1);

        });
    }
    // Update is called once per frame
    void Update()
    {
        // Plants are drawn before packages, and both reuse m_TempMatrix within the same frame.
        UpdatePlants();
        UpdateTransporters();
        UpdatePackages();
    }
    /// <summary>
    /// Lazily loads the warning effect under the nested prefab's static1 child, created inactive,
    /// then shows it while the farm's box count is 50 or more and hides it below that. If static1
    /// is missing, no effect is loaded and the toggle is skipped.
    /// </summary>
    void UpdateCangkujinggao()
    {
        if (m_Fx_Cangkujinggao == null)
        {
            GameObject _thisFarm = gameObject.GetComponent<zNestedPrefab>().GetInstanced();
            Transform staticRoot = _thisFarm.transform.Find("static1");
            if (staticRoot != null)
            {
                zResourceManager.Instance.LoadSync(zConfig.path_fx_cangkujinggao, delegate (UnityEngine.Object o)
                {
                    m_Fx_Cangkujinggao = UnityEngine.Object.Instantiate(o, staticRoot, false) as GameObject;
                    m_Fx_Cangkujinggao.SetActive(false);
                });
            }
        }
        if (m_Fx_Cangkujinggao != null)
        {
            bool should_play = (zUserData.Instance.GetFarmData(m_FarmID).GetBoxCnt() >= 50);
            if (should_play && !m_Fx_Cangkujinggao.activeSelf)
            {
                m_Fx_Cangkujinggao.SetActive(true);
            }
            else if(!should_play && m_Fx_Cangkujinggao.activeSelf)
            {
                m_Fx_Cangkujinggao.SetActive(false);
            }
        }
    }
    private void UpdateByEncourage()
    {
    }

    /// <summary>
    /// During the guide, the guide's FollowTarget string picks the camera target each frame: the
    /// pack zone's max corner with a mask focus, the zone middle, or the host reaper, which must
    /// exist for the last case.
    /// </summary>
    void LateUpdate()
    {
        HandleTouchManager();
        
        if (!zUserData.Instance.IsGuideFinished())
        {
            if(zUIGuideMan.Instance.FollowTarget == "camera_to_box")
            {
                zFollowCamera.Instance.FastSetPos(packZoneMax);
                zUIGuideMan.Instance.SetMaskFocus(packZoneMax);
            }
            else if(zUIGuideMan.Instance.FollowTarget == "camera_to_box_no_focus")
            {
                Vector3 middle = (packZoneMax + packZoneMin) / 2;
                zFollowCamera.Instance.FastSetPos(middle);
            }
            else if(zUIGuideMan.Instance.FollowTarget == "camera_follow_host")
            {
                zFollowCamera.Instance.FastSetPos(mHostReaper.transform.position);
            }
        }
    }

    // 运送车
    void UpdateTransporters()
    {
        // Ticks each transporter every frame; mTransporters is null after CleanUp, so ticking
        // stops then.
        if (mTransporters != null)
        {
            for (int i = 0; i < mTransporters.Length; i++)
            {
                mTransporters[i].Tick();
            }
        }
    }
    
    #region 第一种堆积方式：

    /// <summary>
    /// Expects a non-null slot. The record is marked DEAD and pooled while the pool has fewer than
    /// 500 entries, and the slot is emptied.
    /// </summary>
    void AddToDeadListByIndex(int idxInAll)
    {
        zSceneBoxDisplayData _data = mAllBoxSlots[idxInAll];
        _data.State = zSceneBoxDisplayData.SCENEBOX_STATE.DEAD;
        if (mListDeadBoxes.Count < c_max_boxNum)
            mListDeadBoxes.Add(_data);
        _DeleteBox(idxInAll);
    }
    // 将数据加入Dead列表
    void AddToDeadList(zSceneBoxDisplayData data)
    {
        // Scans every slot from the top, so a record stored in more than one slot is retired from
        // each; the warning effect is rechecked afterward.
        for (int i = mAllBoxSlots.Length - 1; i >= 0; i--)
        {
            if (mAllBoxSlots[i] == data)
            {
                AddToDeadListByIndex(i);
            }
        }

        UpdateCangkujinggao();
    }

    // 请求一个空闲的数据
    zSceneBoxDisplayData RequestBoxData()
    {
        // Pooled records are taken from the front and Reset before reuse; an empty pool yields a
        // new record.
        if (mListDeadBoxes.Count > 0)
        {
            zSceneBoxDisplayData _usedDead = mListDeadBoxes[0];
            mListDeadBoxes.RemoveAt(0);
            _usedDead.Reset();
            return _usedDead;
        }
        else return new zSceneBoxDisplayData();
    }

    zSceneBoxDisplayData FindCanBeTakenAwayBox(int iTrans)
    {
        // 遍历顺序——如果是第一辆车，则拿第一列的元素，否则拿最后一列的元素
        for (int i = max_layers - 1; i >= 0; i--)
        {
            // Searches the top layer first. Indexes are layer * 100 + row * 10 + col, so in layer
            // 2 transporter 0 checks slot 290 first and any other transporter checks 299. Only
            // READY boxes qualify, so a reserved box is never picked twice.
            for (int row = fix_pile_row - 1; row >= 0; row--)
            {
                if (iTrans == 0)
                {
                    for (int col = 0; col < fix_pile_col; col++)
                    {
                        int _idx = i * numOneLayer + row * fix_pile_row + col;
                        zSceneBoxDisplayData box = mAllBoxSlots[_idx];
                        if (box != null && box.State == zSceneBoxDisplayData.SCENEBOX_STATE.READY)
                            return box;
                    }
                }
                else
                {
                    for (int col = fix_pile_col - 1; col >= 0; col--)
                    {
                        int _idx = i * numOneLayer + row * fix_pile_row + col;
                        zSceneBoxDisplayData box = mAllBoxSlots[_idx];
                        if (box != null && box.State == zSceneBoxDisplayData.SCENEBOX_STATE.READY)
                            return box;
                    }
                }
            }
        }

        return null;
    }

    // 根据当前已经包含的数据，排布箱子（注意，第一层的高度基于farm的高度来计算！）
    // 就地重新排序
    void ArrangeBoxes()
    {
        // 最左下角的顶点
        Vector3 pointLowLeft = new Vector3(packZoneMax.x, packZoneMin.y, packZoneMax.z);
        // Steps are negative when packZoneMin is below packZoneMax, so stacking runs from the max
        // corner toward the min corner, and each layer is as tall as one column step. Example: a
        // zone from 0 to 5 on x and z with y 0 gives steps of −0.5; slot 123 is layer 1, remainder
        // 23, row 3, col 2, placed at (4, 0.5, 3.5).
        float eachStackColWidth = (packZoneMin.x - packZoneMax.x) / fix_pile_col;
        float eachStackRowWidth = (packZoneMin.z - packZoneMax.z) / fix_pile_row;
        float eachStackLayerHeight = Mathf.Abs(eachStackColWidth);
        int _length = mAllBoxSlots.Length;
        for (int i = 0; i < _length; i++)
        {
            zSceneBoxDisplayData data = mAllBoxSlots[i];

            if (data != null)
            {
                // Only boxes in these three states are repositioned; others, such as FLY_TO_SPOT,
                // keep their current pos.
                if (data.State == zSceneBoxDisplayData.SCENEBOX_STATE.READY
                    || data.State == zSceneBoxDisplayData.SCENEBOX_STATE.OUT_OF_PACKAGE
                    || data.State == zSceneBoxDisplayData.SCENEBOX_STATE.WAIT_TO_CARRY)
                {
                    int layerIdx = i / numOneLayer;
                    int layerInnerIdx = i % numOneLayer;
                    int row = layerInnerIdx % fix_pile_row;
                    int col = layerInnerIdx / fix_pile_row;
                    //根据下标计算位置

                    Vector3 targetPos = new Vector3(pointLowLeft.x + col * eachStackColWidth, pointLowLeft.y + layerIdx * eachStackLayerHeight, pointLowLeft.z + row * eachStackRowWidth);
                    data.pos = targetPos;
                }
            }
        }
    }

    // 获取箱子堆放时缺少可摆放箱子时的坐标点(根据下标确定存放位置，这样可以尽可能左下角优先填充箱子)
    bool GetBoxEmptyPos(out int emptyIndex, out Vector3 emptyPos)
    {
        // 最左下角的顶点
        Vector3 pointLowLeft = new Vector3(packZoneMax.x, packZoneMin.y, packZoneMax.z);
        float eachStackColWidth = (packZoneMin.x - packZoneMax.x) / fix_pile_col;
        float eachStackRowWidth = (packZoneMin.z - packZoneMax.z) / fix_pile_row;
        float eachStackLayerHeight = Mathf.Abs(eachStackColWidth);

        // Picks the lowest empty slot, so lower layers fill before upper ones, and uses the same
        // position formula as ArrangeBoxes.
        emptyIndex = -1;
        int _length = mAllBoxSlots.Length;
        for (int i = 0; i < _length; i++)
        {
            if (mAllBoxSlots[i] == null)
            {
                emptyIndex = i;
                break;
            }
        }

        if (emptyIndex >= 0)
        {
            int layerIdx = emptyIndex / numOneLayer;
            int layerInnerIdx = emptyIndex % numOneLayer;
            int row = layerInnerIdx % fix_pile_row;
            int col = layerInnerIdx / fix_pile_row;

            emptyPos = new Vector3(pointLowLeft.x + col * eachStackColWidth, pointLowLeft.y + layerIdx * eachStackLayerHeight, pointLowLeft.z + row * eachStackRowWidth);

            return true;
        }

        // With all 500 slots full the result is index −1, a zero position and false.
        emptyPos = Vector3.zero;
        return false;
    }

    // 包裹是否已经满载
    bool IsPackageFull()
    {
        // Returns false at the first empty slot or at any box whose IsPositionEmpty is false; true
        // needs all 500 slots to pass.
        for (int i = mAllBoxSlots.Length - 1; i >= 0; i--)
        {
            zSceneBoxDisplayData box = mAllBoxSlots[i];
            if (box == null || !box.IsPositionEmpty())
                return false;
        }
        return true;
    }
    #endregion
    /// <summary>
    /// Only clears the slot reference; callers pool or mark the record.
    /// </summary>
    void _DeleteBox(int deleteIndex)
    {
        mAllBoxSlots[deleteIndex] = null;
    }
    /// <summary>
    /// Needs a joint0 child under the factory object. The bag image travels from genPos to below
    /// joint0, then above it, then to the pack zone center over fix_factory_routine_time, and a
    /// progress ring is attached above joint0.
    /// </summary>
    void StartBagRoutine(Vector3 genPos)
    {
        Transform joint0 = mFactoryLogic.transform.Find("joint0");
        Vector3 posBegin = joint0.position + Vector3.down * 0.75f;
        Vector3 posMiddle = joint0.position + Vector3.up * 0.25f;   // 曝气镜的位置
        Vector3 posEnd = (packZoneMin + packZoneMax) / 2;           // box_mgr.position.xyz
        zUIPateMan.Instance.AddFactoryGenBagStuffImage(genPos, posBegin, posMiddle, posEnd, zConfig.fix_factory_routine_time);
        zUIPateMan.Instance.AddFactoryCircleProgress("Factory_Progress", joint0, Vector3.up * 0.75f);
    }
    /// <summary>
    /// Follows the same path as StartBagRoutine but with a box image, and adds the Yancong
    /// animation and a reset of the Factory_Progress ring.
    /// </summary>
    void StartBoxRoutine(Vector3 genPos)
    {
        Transform joint0 = mFactoryLogic.transform.Find("joint0");
        Vector3 posBegin = joint0.position + Vector3.down * 0.75f;
        Vector3 posMiddle = joint0.position + Vector3.up * 0.25f;   // 曝气镜的位置
        Vector3 posEnd = (packZoneMin + packZoneMax) / 2;           // box_mgr.position.xyz

        zUIPateMan.Instance.AddFactoryGenBoxStuffImage(genPos, posBegin, posMiddle, posEnd, zConfig.fix_factory_routine_time);

        if (mFactoryLogic != null)
        {
            mFactoryLogic.PlayYancong();
        }
        zUIPateMan.Instance.AddFactoryCircleProgress("Factory_Progress", joint0, Vector3.up * 0.75f);
        zUIPateMan.Instance.PlayFactoryCircleProgressReset("Factory_Progress");
    }

    /// <summary>
    /// Each new box takes the lowest empty slot, is placed by ArrangeBoxes and is then marked READY
    /// and Born. When all slots are full the box gets index −1 and a zero position and is stored in
    /// no slot.
    /// </summary>
    void AddBoxToSpot(int nBox)
    {
        int emptyIndex = -1;
        for (int i = 0; i < nBox; i++)
        {
            Vector3 pos;
            GetBoxEmptyPos(out emptyIndex, out pos);
            zSceneBoxDisplayData _box = RequestBoxData();
            _box.pos = pos;
            // FLY_TO_SPOT during ArrangeBoxes keeps the position from GetBoxEmptyPos, which
            // already uses the same formula.
            _box.State = zSceneBoxDisplayData.SCENEBOX_STATE.FLY_TO_SPOT;

            if (emptyIndex >= 0)
            {
                mAllBoxSlots[emptyIndex] = _box;
                ArrangeBoxes();
            }
            
            _box.State = zSceneBoxDisplayData.SCENEBOX_STATE.READY;
            _box.Born();
        }

        UpdateCangkujinggao();
    }
    public void Debug_AddBoxToSpot(int nBox)
    {
         AddBoxToSpot(nBox);
    }
    /// <summary>
    /// Debug helper that moves every buff to a random point in plantRect and activates it
    /// regardless of cooldown.
    /// </summary>
    public void Debug_RefreshBuffs()
    {
        for (int i = 0; i < mBuffObjs.Count; ++i)
        {
            mBuffObjs[i].transform.localPosition = new Vector3(UnityEngine.Random.Range(plantRect.min.x, plantRect.max.x),0.0f,UnityEngine.Random.Range(plantRect.min.y, plantRect.max.y));
            mBuffObjs[i].SetDirty(false);
            mBuffObjs[i].Activate();
        }
    }
    /// <summary>
    /// With the host BODY part below level 2, every buff is deactivated. Otherwise buff 0 may
    /// appear, buff 2 only while fewer transporters exist than are configured, and buff 1 only
    /// while at least one exists, each only when CheckCD allows and at a random local point in
    /// plantRect.
    /// </summary>
    private void OnAllRebirth()
    {
        if(zUserData.Instance.host_part_level[(int)zUserData.SKIN_TYPE.BODY] < 2)
        {
            for (int i = 0; i < mBuffObjs.Count; ++i)
            {
                mBuffObjs[i].DeActivate();
            }
            return;
        }
        for (int i = 0; i < mBuffObjs.Count; ++i)
        {
            mBuffObjs[i].SetDirty(false);
        }
        int index = 0;
        if(mBuffObjs.Count>index && mBuffObjs[index].CheckCD())
        {
            mBuffObjs[index].transform.localPosition = new Vector3(UnityEngine.Random.Range(plantRect.min.x, plantRect.max.x), 0.0f, UnityEngine.Random.Range(plantRect.min.y, plantRect.max.y));
            mBuffObjs[index].Activate();
        }
        int exist_count = zUserData.Instance.GetTransporterExistCount(m_FarmID);
        if(exist_count < mTransporters.Length)      // 目前有没有已经出动的物流车
        {
            index = 2;
            if (mBuffObjs.Count > index && mBuffObjs[index].CheckCD())
            {
                mBuffObjs[index].transform.localPosition = new Vector3(UnityEngine.Random.Range(plantRect.min.x, plantRect.max.x), 0.0f, UnityEngine.Random.Range(plantRect.min.y, plantRect.max.y));
                mBuffObjs[index].Activate();
            }
        }
        if(exist_count > 0)      // 目前有没有已经出动的物流车
        {
            index = 1;
            if (mBuffObjs.Count > index && mBuffObjs[index].CheckCD())
            {
                mBuffObjs[index].transform.localPosition = new Vector3(UnityEngine.Random.Range(plantRect.min.x, plantRect.max.x), 0.0f, UnityEngine.Random.Range(plantRect.min.y, plantRect.max.y));
                mBuffObjs[index].Activate();
            }
        }
        
    }
    /// <summary>
    /// Offers buff 2 at a random spot when a transporter leaves, if its cooldown allows.
    /// </summary>
    public void OnTransporterLeave()
    {
        int index = 2;
        if (mBuffObjs.Count > index && mBuffObjs[index].CheckCD())
        {
            mBuffObjs[index].transform.localPosition = new Vector3(UnityEngine.Random.Range(plantRect.min.x, plantRect.max.x), 0.0f, UnityEngine.Random.Range(plantRect.min.y, plantRect.max.y));
            mBuffObjs[index].Activate();
        }
    }
    /// <summary>
    /// Offers buff 1 at a random spot when a transporter returns, if its cooldown allows.
    /// </summary>
    public void OnTransporterReturn()
    {
        int index = 1;
        if (mBuffObjs.Count > index && mBuffObjs[index].CheckCD())
        {
            mBuffObjs[index].transform.localPosition = new Vector3(UnityEngine.Random.Range(plantRect.min.x, plantRect.max.x), 0.0f, UnityEngine.Random.Range(plantRect.min.y, plantRect.max.y));
            mBuffObjs[index].Activate();
        }
    }
    /// <summary>
    /// Ticks every stored box, then draws those past their birth delay that are not DEAD or
    /// OUT_OF_PACKAGE. With 500 slots a batch never reaches 1023, so DrawMeshInstanced runs once
    /// per frame at the last slot, possibly with a count of 0.
    /// </summary>
    void UpdatePackages()
    {
        if (packageTemplObj == null)
            return;

        int iBatch = 0;
        Mesh boxInstancedMesh = packageTemplObj.GetComponentInChildren<MeshFilter>().sharedMesh;
        Material boxInstancedMat = packageTemplObj.GetComponentInChildren<Renderer>().sharedMaterial;
        if (m_TempMatrix == null)
        {
            m_TempMatrix = new Matrix4x4[MAX_INDEX_IN_BATCH];
        }
        #region 绘制箱子工厂植物!!涉及到批量巨大多次渲染!!!!!
        // Box scale is the template's x scale times each box's own scale factor.
        float scaleBox = packageTemplObj.transform.localScale.x;    //箱子放大倍数
        int visited = 0;
        int allCnt = mAllBoxSlots.Length;
        for (int i = allCnt - 1; i >= 0; i--)
        {
            zSceneBoxDisplayData data = mAllBoxSlots[i];
            if (data != null)
            {
                data.Tick();
            }
            if( data != null
                && data.displayBornTime <= 0f
                && data.State != zSceneBoxDisplayData.SCENEBOX_STATE.DEAD
                && data.State != zSceneBoxDisplayData.SCENEBOX_STATE.OUT_OF_PACKAGE
                )
            {
                Quaternion rotation = Quaternion.Euler(data.euler);
                m_TempMatrix[iBatch].SetTRS(data.pos, rotation, Vector3.one * scaleBox * data.scale);
                iBatch++;
            }

            visited++;

            // A batch is flushed when it reaches 1023 matrices or after the last slot, so a final
            // partial batch is always drawn. visited counts every slot, skipped ones included.
            if (iBatch == MAX_INDEX_IN_BATCH || visited == allCnt)
            {
                Graphics.DrawMeshInstanced(boxInstancedMesh, 0, boxInstancedMat, m_TempMatrix, iBatch, null,
                 UnityEngine.Rendering.ShadowCastingMode.On, false);
                iBatch = 0;         // for end of batch 
            }
        }
        #endregion
    }

    public void DebugAddPlantEx(int nPlant)
    {
    }

    // 新增包裹时，若凑成新箱子则生成箱子
    public bool Logic_AddBag(int nBags, int autoIdx)
    {
        // Infers new boxes from the storage before these bags. Example with Plant2Box 100 and
        // Plant2Bag 10: cur_storage 305 after one bag gives (305 − 10) / 100 = 2 boxes before; if
        // GetBoxCnt reports 3, one box is added.
        zUserData.FarmData fd = zUserData.Instance.GetFarmData(m_FarmID);
        int box_cnt_now = fd.GetBoxCnt();
        int box_cnt_before = (int)((fd.cur_storage - fd.Plant2Bag() * nBags) / fd.Plant2Box());
        int box_cnt_new = box_cnt_now - box_cnt_before;
        if (box_cnt_new > 0)
        {
            AddBoxToSpot(box_cnt_new);
            // autoIdx −1 means the host reaper; any other value must be a key in mAutoReapers.
            if (autoIdx == -1)
            {
                zEventManager.Instance.RaiseEvent(zEventManager.gen_a_box, null);
            }
        }
        // The factory plant animation runs on every call, while the box image routine runs only
        // when a box was added.
        mFactoryLogic.AddPlant();
        Vector3 genPos = Vector3.one;
        if (autoIdx == -1)
        {
            genPos = mHostReaper.transform.position;
        }
        else
        {
            genPos = mAutoReapers[autoIdx].transform.position;
        }
        if (box_cnt_new > 0)
        {
            StartBoxRoutine(genPos);
        }
        return box_cnt_new > 0;
    }

    /// <summary>
    /// Each frame it hit-tests cuttable plants, marks hits DYING and counts bags, ticks every
    /// plant, handles buff pickups, regrows the whole field once every plant is dying or dead, and
    /// draws the visible live plants.
    /// </summary>
    void UpdatePlants()
    {
        if (mListPlantData == null) return;

        float now_time = Time.realtimeSinceStartup;
        int _len = mListPlantData.Length;

        zUserData.FarmData fd = zUserData.Instance.GetFarmData(m_FarmID);

        // The bag count taken here is the baseline that a cut must change to start a bag routine;
        // during reap-all it comes from fd.GetBagCnt() instead, and the fake reapers advance.
        GetBoxCnt( fd);
        int bagCnt = GetBagCnt( fd);
        if(IsReapingAll())
        {
            fd.GetBoxCnt();
            bagCnt = fd.GetBagCnt();
            TickFakeReaper();
        }
        int cntInRebirth = 0;

        bool b_resonance = false;
        for (int i = 0; i < _len; i++)
        {
            zPlantData _data = mListPlantData[i];
            // cut test 宁可判断次数多了麻烦，也不能在草地不动时，没发生每次收割机移动的时候去检测碰撞
            if (_data.IsReadyToBeCut())
            {
                float hitRatio = -1;
                zReaperBase hitReaper = null;
                bool found = false;
                if(IsReapingAll())      // 收割全部表演，这时候不需要碰撞检测了，直接根据特效演示判断有没有切到呗
                {
                    if(IsHitByFakeReaper(_data))
                    {
                        found = true;
                    }
                }
                else
                {
                    // The first reaper with its blade running that hits the plant wins and the
                    // loop stops, so each plant is counted once per frame; a hit by the host in
                    // manual mode also requests vibration.
                    for (int j = 0; j < mReapers.Count; j++)
                    {
                        if (mReapers[j].IsBladeEngineStart())       // 发动机启动才开始切
                        {
                            if (mReapers[j].HitPlantByPosition(ref _data.m_Position, out hitRatio))
                            {
                                hitReaper = mReapers[j];
                                found = true;
                                if (mReapers[j].mIsHostReaper && zUserData.Instance.host_reaper_cur_state == zUserData.REAPER_WORK_STATE.Working_Manually)
                                {
                                    b_resonance = true;
                                }
                                break;
                            } 
                        }
                    }
                }
                
                if (found)
                {
                    _data.SetState(zPlantData.PLANT_STATE.DYING, now_time, _data.GetKillDuration());
                    bool isHost = false;
                    // 确实存在碰撞
                    if (hitReaper != null)
                    {
                        // Exact type comparison: only zHostReapter itself, not a derived type, is
                        // slowed.
                        isHost = hitReaper.GetType() == typeof(zHostReapter);
                        if (isHost)
                        {
                            hitReaper.SetSlow(m_SlowValue, 0.5f);
                        }
                        hitReaper.TryPlayHitPlantFx(hitRatio);      // 打击地面的刀光粒子
                    }
                    // Example with Plant2Box 100 and Plant2Bag 10: moving the counter from 219 to
                    // 220 changes the bag count from 1 to 2, which starts a bag routine.
                    // Fake-reaper hits leave hitReaper null, so they start no routine and raise no
                    // guide event.
                    AddPlantToFarm(1);      // 更新箱子数量
                    GetBoxCnt( fd);
                    int _new_count = GetBagCnt (fd);
                    if (_new_count != bagCnt)       // 触发生成箱子
                    {
                        bagCnt = _new_count;
                        mFactoryLogic.AddPlant();
                        if(hitReaper)
                        {
                            StartBagRoutine(hitReaper.transform.position);
                        }
                        if(isHost)
                        {
                            zEventManager.Instance.RaiseEvent(zEventManager.gen_a_bag, null);            // 手动收割机收割才会触发教学
                        }
                    }
                }
            }

            // Every plant ticks, cut or not, so dying plants progress toward death and rebirth.
            _data.Tick(now_time);       // Plant自身Tick

            if (_data.State == zPlantData.PLANT_STATE.DYING
                || _data.State == zPlantData.PLANT_STATE.DEAD)
            {
                cntInRebirth++;
            }
        }
        #region 列表驱动Buff
        int nBuff = mBuffObjs.Count;
        for (int i = 0; i < nBuff; ++i)
        {
            zBuffObj _bufobj = mBuffObjs[i];
            for (int j = 0; j < mReapers.Count; ++j)
            {
                // Each nearby reaper deactivates the buff. With probability buff_ad_probability,
                // when CanSeeDouble allows, no popup is open and more than 120 has passed on
                // zTimeUtil.GetNowUtcTime since the last accepted popup, a popup is queued and the
                // buff waits for the player's choice. Otherwise it takes effect at once with false
                // as the second argument.
                if (_bufobj.TestDist(mReapers[j].transform))  //Buff与收割机的距离比较近，可以进行碰撞试验
                {
                    _bufobj.DeActivate();   // 关闭Buff绘制刷新流程
                    float rate = UnityEngine.Random.Range(0.0f, 1.0f);  // 0.0 ~ 1.0的随机值
                    if(!m_forbidBuffDouble && rate <= zConfig.buff_ad_probability && zUserData.Instance.CanSeeDouble())
                    {
                        if(_lastBuffInfoTime == 0 || zTimeUtil.GetNowUtcTime() - _lastBuffInfoTime > 120)
                        {
                            if(!zUIMan.Instance().IsAnyPopUIShow())
                            {
                                m_forbidBuffDouble = true;
                                // Copies i so the popup callbacks keep this buff's index after the
                                // loop moves on.
                                int curBuffIdx = i;
                                string path = "ui/prefabs/ui_buffinfo";
                                zUIMan.Instance().ShowUIExQueue(path, () => {
                                    zUIMan.Instance().ShowUIEx(path, (uibase) => {
                                        (uibase as ui_buffinfo).SetBuffInfo((zUserData.BUFF_TYPE) (curBuffIdx), () => {
                                            // Only the first callback passes true and stamps
                                            // _lastBuffInfoTime; both callbacks clear
                                            // m_forbidBuffDouble.
                                            zUserData.Instance.BuffTakeEffect((zUserData.BUFF_TYPE) (curBuffIdx), true);
                                            m_forbidBuffDouble = false;
                                            _lastBuffInfoTime = zTimeUtil.GetNowUtcTime();
                                        }, () => {
                                            zUserData.Instance.BuffTakeEffect((zUserData.BUFF_TYPE) (curBuffIdx), false);
                                            m_forbidBuffDouble = false;
                                        });
                                    });
                                });
                                // Skips the immediate effect below, since a popup callback applies
                                // it.
                                continue;
                            }
                        }
                    }
                    zUserData.Instance.BuffTakeEffect((zUserData.BUFF_TYPE)i, false);
                }
            }
        }
        #endregion

        if(b_resonance)
        {
            zVibrateMan.Instance.VibrateOn();
        }

        // 当前如果收割全部中，必然无法收割，于是会报死，这里防止误判！
        if (cntInRebirth >= _len && !IsReapingAll())
        {
            // clear all
            for (int j = 0; j < _len; j++)
            {
                mListPlantData[j].ForceRebirth(now_time);       // 强制重生原地块的草！
            }
            UnityEngine.Debug.Log("clean all, rebirth!");
            // Buffs are placed again after the field regrows.
            OnAllRebirth();
        }

        #region 绘制阶段

        // Example: 4900 live, visible plants flush four full batches of 1023 (4092 in total) and a
        // last batch of 808.
        if (bUsingInstance && plantObj != null)
        {
            if (mpb == null)
                mpb = new MaterialPropertyBlock();
            if (bUsingInstance && m_TempMatrix == null)
            {
                m_TempMatrix = new Matrix4x4[MAX_INDEX_IN_BATCH];
            }
            int iBatch = 0;
            Mesh plantMesh = plantObj.GetComponentInChildren<MeshFilter>().sharedMesh;
            Material plantMat = plantObj.GetComponentInChildren<Renderer>().sharedMaterial;

            if (bUsingCulling)
            {
                m_InvisibleGrid.Clear();
                // Cells outside the main camera's frustum are recorded each frame; CheckCulling
                // then rejects plants whose belong_grid is among them.
                Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
                int gridIndex = 0;
                // The grid index follows the order of mGridBounds, row by row, and matches
                // belong_grid as computed when the plants were generated.
                foreach (Bounds grid in mGridBounds)
                {
                    if (!GeometryUtility.TestPlanesAABB(planes, grid))
                    {
                        m_InvisibleGrid.Add(gridIndex, false);
                    }
                    ++gridIndex;
                }
            }

            int visited = 0;
         
            // Billboards face the camera's backward direction with each plant's own euler applied
            // on top; a leaning plant uses its lean rotation instead of either.
            Vector3 cameraBack = -Camera.main.transform.forward;
            for (int i = 0; i < _len; i++)
            {
                
                zPlantData _data = mListPlantData[i];

                if (_data.State != zPlantData.PLANT_STATE.DEAD && CheckCulling (_data.belong_grid))
                {
                    Quaternion rotation;
                    if (IsBillboard)
                    {
                        Vector3 _euler = _data.m_EulerAngles;
                       rotation = Quaternion.LookRotation( cameraBack, Vector3.up) * Quaternion.Euler( _euler);
                    }
                    else
                    {
                        rotation = Quaternion.Euler(_data.m_EulerAngles);
                    }
                    if(_data.IsLean())
                    {
                        rotation = _data.GetLeanQuaternion();
                    }
                    
                    m_TempMatrix[iBatch].SetTRS(_data.m_Position, rotation, Vector3.one * _data.m_Scale);
                    iBatch++;
                }

                visited++;

                // This works the same as the box batching: a flush at 1023 instances or at the
                // last plant. Culled or dead plants still advance visited, so the last batch is still
                // drawn.
                if (iBatch == MAX_INDEX_IN_BATCH || visited == _len)
                {
                    Graphics.DrawMeshInstanced(plantMesh, 0, plantMat, m_TempMatrix, iBatch, null,
                     UnityEngine.Rendering.ShadowCastingMode.On, false);
                    iBatch = 0;         // for end of batch 
                }
            }
        }

        #endregion
    }
    /// <summary>
    /// Always true with culling off; otherwise true unless the cell was marked invisible this
    /// frame.
    /// </summary>
    bool CheckCulling(int gridIdx)
    {
        if (!bUsingCulling)
        {
            return true;
        }
        return !m_InvisibleGrid.ContainsKey (gridIdx);
    }
    /// <summary>
    /// Editor visuals drawn from OnDrawGizmos: plantRect and the auto zones as debug lines using
    /// raw rect values, culling cells in green when visible and red when culled, the pack zone box
    /// with corner spheres, and each transporter's spawn, turn and stop path.
    /// </summary>
    void DrawRange()
    {
        float height = 0.15f;
        var plant_LB = new Vector3(plantRect.x, height, plantRect.y);
        var plant_LT = new Vector3(plantRect.x, height, plantRect.max.y);
        var plant_RT = new Vector3(plantRect.max.x, height, plantRect.max.y);
        var plant_RB = new Vector3(plant_RT.x, plant_RT.y, plant_LB.z);
        Debug.DrawLine(plant_LB, plant_LT, Color.green);
        Debug.DrawLine(plant_LB, plant_RB, Color.green);
        Debug.DrawLine(plant_RT, plant_LT, Color.green);
        Debug.DrawLine(plant_RT, plant_RB, Color.green);

        for (int i = 0; i < autoReaperZones.Count; i++)
        {
            height = 0.5f;
            var autoZone = autoReaperZones[i];
            var zone_LB = new Vector3(autoZone.x, height, autoZone.y);
            var zone_LT = new Vector3(autoZone.x, height, autoZone.max.y);
            var zone_RT = new Vector3(autoZone.max.x, height, autoZone.max.y);
            var zone_RB = new Vector3(zone_RT.x, zone_RT.y, zone_LB.z);
            Debug.DrawLine(zone_LB, zone_LT, Color.cyan);
            Debug.DrawLine(zone_LB, zone_RB, Color.cyan);
            Debug.DrawLine(zone_RT, zone_LT, Color.cyan);
            Debug.DrawLine(zone_RT, zone_RB, Color.cyan);
        }

        #region 视锥体剔除draw！
        if (bUsingCulling && Camera.main != null && mGridBounds != null)
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
            foreach (Bounds grid in mGridBounds)
            {
                if (GeometryUtility.TestPlanesAABB(planes, grid))
                {
					Gizmos.color = new Color (0, 1f, 0f, 0.5f);
                }
                else
                {
					Gizmos.color = new Color (1f, 0f, 0f, 0.5f);
                }
                Gizmos.DrawCube(grid.center, grid.size);
            }
        }
        #endregion
       
        Vector3 sizePack = packZoneMax - packZoneMin;
        Gizmos.DrawWireCube((packZoneMin + packZoneMax) / 2, sizePack);
        Gizmos.DrawSphere(packZoneMin, 0.2f);
        Gizmos.DrawSphere(packZoneMax, 0.2f);

        if (mTransporters != null)
            foreach (zTransporterData _trans in mTransporters)
            {
                Gizmos.color = Color.yellow;
                Vector3 stop = _trans.stopPosInScene;
                Vector3 spawn = _trans.entrancePosInScene;
                Vector3 turn = _trans.posTurning;

                Gizmos.DrawWireSphere(stop + Vector3.up * 0.1f, 0.3f);
                Gizmos.color = Color.white;
                Gizmos.DrawLine(spawn + Vector3.up * 0.1f, turn + Vector3.up * 0.1f);
                Gizmos.DrawLine(turn + Vector3.up * 0.1f, stop + Vector3.up * 0.1f);
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(spawn + Vector3.up * 0.1f, 0.3f);
            }
    }

    /// <summary>
    /// BeforeExitScene runs first, so the layout is saved while reapers and buffs still exist.
    /// Handlers are disposed next, then reapers, transporters and pooled boxes are cleaned and
    /// every slot is emptied. mTransporters is null afterward.
    /// </summary>
    public override void CleanUp()
    {
        BeforeExitScene();
        base.CleanUp();
        mCleaner.DisposeCleaner();

        zResourceManager.Instance.ReleaseResource(zConfig.path_scene_plants[m_FarmID - 1]);
        plantObj = null;
        foreach (zReaperBase reaper in mReapers)
        {
            reaper.CleanUp();
        }
        mReapers.Clear();
        mAutoReapers.Clear();
        foreach(zTransporterData trans in mTransporters)
        {
            trans.CleanUp();
        }
        mTransporters = null;
        foreach (zSceneBoxDisplayData data in mListDeadBoxes)
        {
            data.CleanUp();
        }
        int _length = mAllBoxSlots.Length;
        for (int i = 0; i < _length; ++i)
        {
            mAllBoxSlots[i] = null;
        }
        int alive = 0;
        _length = mListPlantData.Length;
        for( int i = 0; i < _length; ++i)
        {
            if(mListPlantData[i].IsReadyToBeCut())
            {
                alive++;
            }
        }
    }

    /// <summary>
    /// Increments the farm's enter count. It starts the new-player guide at its saved step or, when
    /// due, the challenge guide at its saved step, or at fix_challenge_guide_begin if that step is
    /// 0. A pending farm props page is opened once and reset to −1.
    /// </summary>
    public override void OnChangedMap()
    {
        base.OnChangedMap();
        zUserData.FarmData fd = zUserData.Instance.GetFarmData(m_FarmID);
        if (fd != null)
            fd.enter++;
        //地块进入和退出
        if (!zUserData.Instance.IsGuideFinished())
        {
            zUIGuideMan.Instance.StartGuide(zUserData.Instance.guide_step);
        }
        else if(zUserData.Instance.ShouldShowChallengeGuide(true))     // 这个地方要一开始就开始挑战引导
        {
            int step = zUserData.Instance.challenge_guide_step;
            if (step == 0)
            {
                step = zConfig.fix_challenge_guide_begin;
            }
            zUIGuideMan.Instance.StartGuide(step);
        }
        if (zUserData.Instance.GetTaskJumpAutoOpenFarmPropPage() != -1)
        {
            zUIMan.Instance().ShowFarmProps(zUserData.Instance.GetTaskJumpAutoOpenFarmPropPage());
            zUserData.Instance.SetTaskJumpAutoOpenFarmPropPage(-1);
        }
    }
    #region 收割全部功能
    /// <summary>
    /// Reap-all is active while m_fakeDuration is positive; TickFakeReaper and
    /// ReleaseAllFakeReapers set it to 0.
    /// </summary>
    public bool IsReapingAll()
    {
        return m_fakeDuration > float.Epsilon;
    }
    void ReleaseAllFakeReapers()
    {
        m_fakeDuration = 0;
        foreach (zFakeReaper item in mFakeReapers)
        {
            item.CleanUp();
        }
        mFakeReapers.Clear();
    }
    Vector3 m_RecordCameraTargetPos;
    float m_RecordCameraZDist;
    /// <summary>
    /// Stores the camera state and resets uncuttable plants to NORMAL so the sweep can cut them. It
    /// credits the farm's full plant amount to storage and adds the resulting boxes and challenge
    /// bags. It then hides all real reapers and spawns one fake host and eight fake auto reapers
    /// for TickFakeReaper to move.
    /// </summary>
    public void PlayReapAllEffectOnce()
    {
        m_RecordCameraTargetPos = zFollowCamera.Instance.transform.position;
        m_RecordCameraZDist = zFollowCamera.Instance.GetCameraDist();

        ReleaseAllFakeReapers();

        // reap 以前, clear dying plants
        int _len = mListPlantData.Length;
        
        for (int i = 0; i < _len; i++)
        {
            zPlantData _plant = mListPlantData[i];
            if (!_plant.IsReadyToBeCut())
            {
                _plant.SetState(zPlantData.PLANT_STATE.NORMAL, 0, 0);

            }
        }
		
        zUserData.FarmData fd = zUserData.Instance.GetFarmData (m_FarmID);
		long rest = fd.cur_storage;

        int box_cnt_begin = fd.GetBoxCnt();

        // Bag counts here are total bags from storage, not bags within the current box; for
        // example, storage 305 with Plant2Bag 10 gives 30.
        int bag_cnt_begin = (int)(rest / fd.Plant2Bag ());
		
        int amount_i = fd.PlantAmount ();
        zUserData.Instance.AddPlantToFarm (m_FarmID, amount_i);

        int box_cnt_end = fd.GetBoxCnt();

        int bag_cnt_end = (int)(fd.cur_storage / fd.Plant2Bag ());
        if (box_cnt_end > box_cnt_begin)
        {
            int box_cnt_new = box_cnt_end - box_cnt_begin;
            AddBoxToSpot(box_cnt_end - box_cnt_begin);

            UnityEngine.Debug.Log("Reaping All add boxes: " + box_cnt_new);
        }

        // 收割全部挑战
        if(bag_cnt_end > bag_cnt_begin && zUserData.Instance.GetChallengeState() == zUserData.CHALLENGE_STATE.IN_PROCESS)
        {
            if (zUserData.Instance.challenge_farm1 == fd.farmId || zUserData.Instance.challenge_farm2 == fd.farmId)
            {
                int _cnt = bag_cnt_end - bag_cnt_begin;
                UnityEngine.Debug.Log("reap all for challenge!" + _cnt);
                zUserData.Instance.AddChallenge(fd.farmId, _cnt);
            }
        }

        foreach (zReaperBase reaper in mReapers)        // 所有收割机都记录
        {
            reaper.gameObject.SetActive(false);
        }
        m_fakeElapsed = 0;
        m_fakeDuration = zConfig.fix_reap_all_duration;
        //主
        {
            // The host fake goes first in mFakeReapers, at the center start point;
            // IsHitByFakeReaper relies on that index.
            zFakeReaper _hostReaper = new GameObject("FakeHostReaper").AddComponent<zFakeReaper>();
            _hostReaper.SetModel(zUserData.Instance.GetHostReaperBodyPath()
            , zUserData.Instance.GetHostReaperBladePath()
            , zUserData.Instance.GetHostReaperWheelPath()
            , () => { });
           
            _hostReaper.PosStart = zConfig.fix_reap_all_pos_s_center;
            _hostReaper.PosEnd = _hostReaper.PosStart + zConfig.fix_reap_all_dir * zConfig.fix_reap_all_dist;
            _hostReaper.transform.forward = zConfig.fix_reap_all_dir;
            mFakeReapers.Add(_hostReaper);
            _hostReaper.SetFarm(this);

            zFollowCamera.Instance.SetOtherTarget(_hostReaper.transform, m_fakeDuration);
            zFollowCamera.Instance.SetCameraDist(-25f);
        }

        //自动
        {
            // Four fakes per side: the top side starts at the top point and steps toward the
            // center, and the bottom side starts one step past the center and reaches the bottom
            // point. The eight are evenly spaced, with the center left to the host;
            // mFakeReapers[1] is the topmost and the last entry the bottommost.
            int cntReaper = 4;
            for(int k = 0; k < 2; ++k)
            {
                Vector3 _begin, _end;
                int _beginGap = 0;
                if (k == 0)
                {
                    _begin = zConfig.fix_reap_all_pos_s_top;
                    _end = zConfig.fix_reap_all_pos_s_center;
                }
                else
                {
                    _begin = zConfig.fix_reap_all_pos_s_center;
                    _end = zConfig.fix_reap_all_pos_s_bottom;
                    _beginGap = 1;
                }

                Vector3 _gap = (_end - _begin)/cntReaper;
                for (int i = 0; i < cntReaper; i++)
                {
                    Vector3 _this = _begin + _gap * (i + _beginGap);
                    zFakeReaper _autoReaper = new GameObject("FakeAutoReaper").AddComponent<zFakeReaper>();
                    _autoReaper.PosStart = _this;
                    _autoReaper.PosEnd = _this + zConfig.fix_reap_all_dir * zConfig.fix_reap_all_dist;
                    _autoReaper.transform.forward = zConfig.fix_reap_all_dir;
                    _autoReaper.SetModel(zUserData.Instance.GetAutoReaperPath(0)
                    , "", "", () => { });
                    mFakeReapers.Add(_autoReaper);
                    _autoReaper.SetFarm(this);
                }
            }
        }

        // Active buffs are cleared so none can be picked up during the sweep.
        int buffCount = mBuffObjs.Count;
        for (int i = 0; i < buffCount; ++i)
        {
            zBuffObj _bufobj = mBuffObjs[i];
            if (_bufobj.IsActivated)
            {
                _bufobj.DeActivate();
                zUserData.Instance.BuffTakeEffect((zUserData.BUFF_TYPE)i, false);
            }
        }

        zEventManager.Instance.RaiseEvent(zEventManager.reap_all_start, null);

        zSDKManager.SendEvent(SDKDataEvents.ad_reap_all, null);
    }
    float m_fakeElapsed = 0;
    float m_fakeDuration = 0;
    /// <summary>
    /// While elapsed time is within the duration, each fake moves along its start-to-end line; past
    /// 60% progress only fakes still in the farm keep moving. Example with a 5 s duration: at 3.5 s
    /// the ratio is 0.7. After the duration it restores the real reapers and the camera, raises
    /// reap_all_finish and starts rebirth on every uncuttable plant over 0.2 s.
    /// </summary>
    private void TickFakeReaper()
    {
        if(m_fakeElapsed <= m_fakeDuration)
        {
            float ratio = Mathf.Min(1f, m_fakeElapsed / m_fakeDuration);
            foreach (zFakeReaper item in mFakeReapers)
            {
                if(ratio < 0.6f || item.IsInFarmRange())
                    item.transform.position = Vector3.Lerp(item.PosStart, item.PosEnd, ratio);
            }
            m_fakeElapsed += Time.deltaTime;
            return;
        }
        ReleaseAllFakeReapers();
        m_fakeDuration = 0f;
        foreach (zReaperBase reaper in mReapers)        // 所有收割机都记录
        {
            reaper.gameObject.SetActive(true);
            reaper.StopAllCutGFX();
        }
        zFollowCamera.Instance.transform.position = m_RecordCameraTargetPos;
        zFollowCamera.Instance.SetCameraDist(m_RecordCameraZDist);
        zEventManager.Instance.RaiseEvent(zEventManager.reap_all_finish, null);
        int _len = mListPlantData.Length;

        for (int i = 0; i < _len; i++)
        {
            zPlantData _plant = mListPlantData[i];
            if (!_plant.IsReadyToBeCut())
            {
                _plant.SetState(zPlantData.PLANT_STATE.REBORNING, Time.realtimeSinceStartup, 0.2f);
            }
        }
    }
    /// <summary>
    /// Tests a plant against the wedge swept by the fakes. down is one step ahead of the host, and
    /// top and bottom are the mirrors of down through the topmost and bottommost fakes, moved one
    /// step forward. The plant must lie between down.x and top.x, between top.z and bottom.z, and
    /// between the two lines from down at its x. At least two fakes are needed.
    /// </summary>
    bool IsHitByFakeReaper(zPlantData plant)
    {
        Vector3 forward = mFakeReapers[0].transform.forward;
        Vector3 down = mFakeReapers[0].transform.position + forward;
        Vector3 middle = mFakeReapers[1].transform.position;
        Vector3 top = middle + middle - down + forward;
        Vector3 tail = mFakeReapers[mFakeReapers.Count - 1].transform.position;
        Vector3 bottom = tail + tail - down + forward;
        if(plant.m_Position.x < down.x || plant.m_Position.x > top.x)
        {
            return false;
        }
        if(plant.m_Position.z < top.z || plant.m_Position.z > bottom.z)
        {
            return false;
        }
        float ztop = ((plant.m_Position.x - down.x) * (top.z - down.z)) / (top.x - down.x) + down.z;
        float zbottom = ((plant.m_Position.x - down.x) * (bottom.z - down.z)) / (bottom.x - down.x) + down.z;
        float zmin = Mathf.Min(ztop, zbottom);
        float zmax = Mathf.Max(ztop, zbottom);
        
        return plant.m_Position.z >= zmin && plant.m_Position.z <= zmax;
    }

    #endregion

    /// <summary>
    /// Local plant total, reset from storage in UpdateBoxWithUserData and raised per cut; GetBoxCnt
    /// and GetBagCnt derive their counts from it.
    /// </summary>
    long m_FakeCurrentPlant = 0;
    void AddPlantToFarm(int nPlant)
    {
        m_FakeCurrentPlant += nPlant;
    }
    /// <summary>
    /// Integer division. Example with Plant2Box 100 and Plant2Bag 10: 257 plants give 2 whole
    /// boxes, and GetBagCnt gives 57 / 10 = 5 bags within the current box.
    /// </summary>
    int GetBoxCnt(zUserData.FarmData fd)
    {
        return (int)(m_FakeCurrentPlant / fd.Plant2Box ());
    }
    int GetBagCnt(zUserData.FarmData fd)
    {
        return (int)(m_FakeCurrentPlant % fd.Plant2Box ()) / fd.Plant2Bag ();
    }

    #region plants layout!!!

    /// <summary>
    /// Layout file version written first; files of version 2 or higher carry auto reaper poses, and
    /// files of version 3 or higher also carry a buff section.
    /// </summary>
    private const int version = 3;

    void OnDrawGizmos()
    {
        DrawRange();
    }

    /// <summary>
    /// 保存地块！！！
    /// </summary>
    void SavePlantsLayout()
    {
        // File layout: an int version and an int length, then one byte per plant (0 for dying or
        // dead, 1 otherwise). Next comes an int auto reaper count with an int index and eight
        // floats each, then a byte buff count with a show byte and two floats each.
        int size = mListPlantData.Length;
        byte[] plantStates = new byte[size];
        for (int i = 0; i < size; i++)
        {
            zPlantData sd = mListPlantData[i];
            if (sd.State == zPlantData.PLANT_STATE.DYING
                || sd.State == zPlantData.PLANT_STATE.DEAD)
            {
                plantStates[i] = 0;
            }
            else
            {
                plantStates[i] = 1;
            }
        }

        string fileName = zConfig.file_path_farm(m_FarmID);
        // FileMode.Create replaces any earlier file for this farm.
        FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        BinaryWriter bw = new BinaryWriter(fs);
        bw.Write(version);
        //写入长度与数据
        bw.Write(plantStates.Length);
        bw.Write(plantStates);

        bw.Write(mAutoReapers.Count);
        foreach(var item in mAutoReapers.Values)
        {
            bw.Write(item.m_IdxAuto);
            bw.Write(item.transform.position.x);
            bw.Write(item.transform.position.y);
            bw.Write(item.transform.position.z);
            bw.Write(item.transform.eulerAngles.y);
            bw.Write(item.LineDir.x);
            bw.Write(item.LineDir.y);
            bw.Write(item.LineDir.z);
            bw.Write(item.mTurningX);
        }
        // Buff
        bw.Write((byte)mBuffObjs.Count);
        // The buff count is written as a single byte.
        for(int i = 0; i < mBuffObjs.Count; ++i)
        {
            byte show = mBuffObjs[i].gameObject.activeSelf ? (byte)1:(byte)0;
            bw.Write(show);
            bw.Write(mBuffObjs[i].transform.localPosition.x);
            bw.Write(mBuffObjs[i].transform.localPosition.z);
        }
        bw.Close();
        fs.Close();
    }

    /// <summary>
    /// 读取地块布局！！！
    /// </summary>
    bool TryLoadPlantLayout()
    {
        // A missing file returns false, so the caller places buffs fresh.
        string fileName = zConfig.file_path_farm(m_FarmID);
        if (!File.Exists(fileName))
            return false;
        int nItems = mListPlantData.Length;
        FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
        BinaryReader br = new BinaryReader(fs);
        //开始读取
        int version = br.ReadInt32();
        int lenin = br.ReadInt32();
        byte[] plantStates = br.ReadBytes(lenin);
        // Saved reaper poses are applied only to indexes present in mAutoReapers; the others are
        // still read, which keeps the stream aligned for the next section.
        if (version >= 2)       // 有记录自动收割机坐标的版本
        {
            int count = br.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                int idx = br.ReadInt32();
                float posx = br.ReadSingle();
                float posy = br.ReadSingle();
                float posz = br.ReadSingle();
                float euler_y= br.ReadSingle();

                float lineDirx = br.ReadSingle();
                float lineDiry = br.ReadSingle();
                float lineDirz = br.ReadSingle();
                float mTurningx = br.ReadSingle();
                if (mAutoReapers.ContainsKey(idx))
                {
                    zAutoReaper ap = mAutoReapers[idx];
                    ap.TrySetPos(new Vector3(posx, posy, posz));
                    ap.transform.eulerAngles = new Vector3(0.0f, euler_y, 0.0f);
                    ap.LineDir = new Vector3(lineDirx, lineDiry, lineDirz);
                    ap.mTurningX = mTurningx;
                }
            }
        }
        if (version >= 3)
        {
            // Buff entries index mBuffObjs directly, so the saved count must not exceed the number
            // of buffs created in UpdateWithUserData.
            int buffCount = br.ReadByte();
            for (byte i = 0; i < buffCount; ++i)
            {
                byte show = br.ReadByte();
                float posx = br.ReadSingle();
                float posz = br.ReadSingle();
                if(show == 1)
                {
                    mBuffObjs[i].Activate();
                }
                else
                {
                    mBuffObjs[i].DeActivate();
                }
                mBuffObjs[i].transform.localPosition = new Vector3(posx, 0f, posz);
            }
        }
        br.Close();
        fs.Close();
        //对plantStates【进行解析显示】
        int len = Math.Min(plantStates.Length, nItems);	// minimum
        // Only the overlap is applied: 4900 saved states against a 71 by 71 grid of 5041 set the
        // first 4900. Only a 0 changes a plant, to DEAD; a 1 leaves it as generated.
        UnityEngine.Debug.Log("size:" + plantStates.Length +  "  " + nItems);
        float now_time = Time.realtimeSinceStartup;
        for (int i = 0; i < len; i++)
        {
            zPlantData _data = mListPlantData[i];
            if (plantStates[i] == 0)
            {
                //已经死亡
                _data.SetState(zPlantData.PLANT_STATE.DEAD, now_time, _data.GetDeadDuration());
            }
        }
        return true;
    }
    /// <summary>
    /// Saves after the base call; CleanUp calls this first, so the layout is written on exit.
    /// </summary>
    public override void BeforeExitScene()
    {
        base.BeforeExitScene();
        SavePlantsLayout();
    }

    #endregion
}
