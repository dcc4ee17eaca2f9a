/*
 * Drives an automatic reaper in a lawnmower pattern over a rectangle: it runs along z to an edge,
 * steps sideways along x by mTurnDist, then runs back the other way. The setup steps run in a
 * fixed order because each reads what the one before wrote: pick the rectangle, turn it into world
 * corners in InitMoveRange, space the lanes in CalcIdealTurnDist, then place the reaper and start
 * a 2-second hold in ResetAutoInitPos. Each frame the GetNextMovePos override clamps z, flips
 * LineDir at the x edges and turns after each sideways step. In single mode the lane spacing is
 * recomputed near inner zone edges.
 */
using UnityEngine;

public class zAutoReaper : zReaperBase
{
    /// <summary>
    /// With a farm, idx / 2 picks the zone and idx % 2 picks the corner. For example, 0 and 1 share
    /// zone 0 from opposite corners, and 3 uses zone 1 from its high corner.
    /// </summary>
    public int m_IdxAuto;

    /// <summary>
    /// Range in RangeRectTransform's local space, with its y read as local z; InitMoveRange
    /// converts it to world corners.
    /// </summary>
    protected Rect mRectRange;
    protected Transform RangeRectTransform;

    protected bool mIsSingle;

    /// <summary>
    /// Sideways step between lanes, set by CalcIdealTurnDist; 0 when the range is no wider than two
    /// body widths.
    /// </summary>
    protected float mTurnDist;
    /// <summary>
    /// Scratch vector shared by InitMoveRange and TrySetPos.
    /// </summary>
    private Vector3 _trans_temp;

    /// <summary>
    /// World corners of the range; they are only valid after InitMoveRange, which each setup path
    /// calls before ResetAutoInitPos.
    /// </summary>
    protected Vector3 minWorld;
    protected Vector3 maxWorld;

    /// <summary>
    /// Sideways direction (right or left) used for the next lane step; it flips when the reaper
    /// reaches an x edge.
    /// </summary>
    public Vector3 LineDir;
    /// <summary>
    /// x where the current sideways step began; GetNextMovePos measures the step from here.
    /// </summary>
    public float mTurningX;

    // control auto_mode init stop
    private bool m_bInitCD = false;
    private int m_InitCDSerial = 0;

    void Start()
    {
        Init();
    }

    void Update()
    {
        UpdateReaperLogic();
    }

    /// <summary>
    /// Only logs an error; the two-argument overload reaches the base version through base.SetFarm.
    /// </summary>
    protected void SetFarm(zFarmLand farm)
    {
        Debug.LogError("forbid this function");
    }
    protected void InitMoveRange()
    {
        // Rect y becomes local z, so the rect describes the ground plane of RangeRectTransform.
        _trans_temp.Set(mRectRange.min.x, 0, mRectRange.min.y);
        minWorld = RangeRectTransform.TransformPoint(_trans_temp);
        _trans_temp.Set(mRectRange.max.x, 0, mRectRange.max.y);
        maxWorld = RangeRectTransform.TransformPoint(_trans_temp);
    }

    protected void CalcIdealTurnDist(bool isJumpingZone)
    {
        // Two body widths, the width cut by one pass.
        float _bladeWidth = 2 * GetBodyWidth();
        Debug.Log("CalcIdealTurnDist " + isJumpingZone);
        // When asked near a zone edge in single mode, the step is one cut width with no even
        // spacing.
        if (isJumpingZone && mIsSingle)
        {
            mTurnDist = _bladeWidth;
            return;
        }
        Vector3 _min_world;
        Vector3 _max_world;
        if (mIsSingle)
        {
            // Single mode spaces lanes by the width of zone 0, not of the whole plant rect.
            var zone = mAttachedFarm.autoReaperWorldZones[0];
            _min_world = zone.minWorld;
            _max_world = zone.maxWorld;
        }
        else
        {
            _min_world = minWorld;
            _max_world = maxWorld;
        }
        float _farm_width = Mathf.Abs(_max_world.x - _min_world.x);
        if (_bladeWidth >= _farm_width)
        {
            mTurnDist = 0;
            return;
        }
        // Lanes are spread over the width left after the first pass, so no gap is wider than a
        // cut. Example: body width 1 gives a cut of 2; a width of 9 leaves 7, ceil(7 / 2) = 4
        // lanes, so mTurnDist = 1.75.
        var _space_width = _farm_width - _bladeWidth;
        int _lane_count = Mathf.CeilToInt(_space_width / _bladeWidth);
        mTurnDist = _space_width / _lane_count;
    }

    public void SetFarm(zFarmLand farm, int idxAuto)
    {
        m_IdxAuto = idxAuto;
        RangeRectTransform = farm.transform;
        // Two reapers per zone; an index past the zone list falls back to the whole plant rect in
        // single mode.
        int _zone_idx = idxAuto / 2;
        if (_zone_idx < farm.autoReaperZones.Count)
        {
            mRectRange = farm.autoReaperZones[_zone_idx];
            mIsSingle = false;
        }
        else
        {
            mRectRange = farm.plantRect;
            mIsSingle = true;
        }
        // Attach to the base first, since ResetAutoInitPos branches on mAttachedFarm.
        base.SetFarm(farm);
        InitMoveRange();
        CalcIdealTurnDist(false);
        ResetAutoInitPos();
    }

    public void TrySetPos(Vector3 newPos)
    {
        float _blade_width = GetBodyWidth();
        // Clamp keeps the reaper one body width inside the range on x and z.
        _trans_temp.x = Mathf.Clamp(newPos.x, minWorld.x + _blade_width, maxWorld.x - _blade_width);
        _trans_temp.z = Mathf.Clamp(newPos.z, minWorld.z + _blade_width, maxWorld.z - _blade_width);
        _trans_temp.y = newPos.y;
        transform.position = _trans_temp;
        
        if (mAttachedFarm != null && mIsSingle)
        {
            // 寻找最接近的可能的终点
            float min_x = float.MaxValue;
            // Checks the right edges of every zone except the last. With one zone or none, min_x
            // stays at float.MaxValue and the distance test below fails.
            for (int i = 0; i < mAttachedFarm.autoReaperWorldZones.Count-1; i++)
            {
                float _val = mAttachedFarm.autoReaperWorldZones[i].maxWorld.x;
                if (Mathf.Abs(_trans_temp.x - _val) < Mathf.Abs(_trans_temp.x - min_x))
                {
                    min_x = _val;
                }
            }
            var dist = min_x - newPos.x;
            var dist_abs = Mathf.Abs(dist);
            // Within one body width of such an edge, the spacing becomes a single cut if LineDir
            // points toward the edge, and even spacing otherwise.
            if (dist_abs < _blade_width || Mathf.Approximately(dist_abs, _blade_width))
            {
                bool dir_right = LineDir.x > 0;
                bool newpos_right = dist > 0;
                CalcIdealTurnDist(dir_right == newpos_right);
            }
        }
    }

    public void ResetAutoInitPos()
    {
        float _blade_width = GetBodyWidth();
        if (mAttachedFarm != null)
        {
            // An even index gives 0 and an odd one gives 1; -1 marks single mode with no zone of
            // its own.
            int _zone_idx = m_IdxAuto / 2;
            int _left_right = 0;
            if (_zone_idx < mAttachedFarm.autoReaperZones.Count)
            {
                _left_right = m_IdxAuto - _zone_idx * 2;
            }
            else
            {
                _left_right = -1;
            }

            
            // Index 0 starts at the low corner heading +z and stepping right. Index 1 starts at
            // the high corner heading -z and stepping left, so the pair covers the zone from
            // opposite ends.
            if (_left_right == 0)
            {
                transform.position = new Vector3(
                    minWorld.x + _blade_width,
                    minWorld.y,
                    minWorld.z + _blade_width);
                transform.forward = Vector3.forward;
                LineDir = Vector3.right;
            }
            else if (_left_right == 1)
            {
                transform.position = new Vector3(
                    maxWorld.x - _blade_width,
                    minWorld.y,
                    maxWorld.z - _blade_width);
                transform.forward = Vector3.back;
                LineDir = Vector3.left;
            }
            else
            {
                // search zone 0 width
                var _zone = mAttachedFarm.autoReaperWorldZones[0];
                float _zone_width = (_zone.maxWorld.x - _zone.minWorld.x) / 2;
                float _start_x = _blade_width;
                // Walks lanes from the left of zone 0 until reaching at least half its width.
                // Example: body 1, step 1.75, zone width 9 gives x = 1, 2.75, then 4.5, where it
                // starts.
                while (_start_x < _zone_width)
                {
                    _start_x += mTurnDist;
                }
                transform.position = new Vector3(
                    _zone.minWorld.x + _start_x,
                    _zone.minWorld.y,
                    _zone.minWorld.z + _blade_width
                    );
                transform.forward = Vector3.forward;
                LineDir = Vector3.right;
            }
        }
        else
        {
            // No farm attached: index 0 takes the low corner and every other index takes the high
            // corner.
            if (m_IdxAuto == 0)
            {
                transform.position = new Vector3(
                    minWorld.x + _blade_width,
                    minWorld.y,
                    minWorld.z + _blade_width);
                transform.forward = Vector3.forward;
                LineDir = Vector3.right;
            }
            else
            {
                transform.position = new Vector3(
                    maxWorld.x - _blade_width,
                    minWorld.y,
                    maxWorld.z - _blade_width);
                transform.forward = Vector3.back;
                LineDir = Vector3.left;
            }
        }

        m_bInitCD = true;
        // The 2-second cooldown keeps the reaper still after it is repositioned; only the task of
        // the last reset ends it.
        int initCDSerial = ++m_InitCDSerial;
        zTimer.Instance.RunDelayTask(2, () =>
        {
            if (initCDSerial == m_InitCDSerial)
                m_bInitCD = false;
        });
  
    }

    public override bool ShouldKeepStop()
    {
        // Adds the post-reset hold to the base's reasons for staying stopped.
        return base.ShouldKeepStop() || m_bInitCD;
    }

    protected override Vector3 GetNextMovePos(ref Vector3 moveDir)
    {
        Vector3 curPos = transform.position;
        Vector3 nextPos = curPos + moveDir * m_curRealSpeed * Time.deltaTime;
        float _blade_width = GetBodyWidth();

        if (RangeRectTransform != null)
        {
            // The z limits sit only 0.3 body widths inside, closer to the edge than the x limits.
            float minZ = minWorld.z + _blade_width * 0.3f;
            float maxZ = maxWorld.z - _blade_width * 0.3f;
            if (nextPos.z < minZ || nextPos.z > maxZ)
            {
                // need clamp z
                if (nextPos.z < minZ)
                {
                    nextPos.z = minZ;
                }
                else if (nextPos.z > maxZ)
                {
                    nextPos.z = maxZ;
                }

                // Reaching a z edge ends the run. If x is already at the x limit in LineDir's
                // direction, LineDir flips so the following steps head back across.
                float tgtX = nextPos.x;
                float maxX = maxWorld.x - _blade_width;
                float minX = minWorld.x + _blade_width;
                if (LineDir.x > 0 && (tgtX > maxX || Mathf.Approximately(tgtX, maxX)))
                {
                    LineDir = -LineDir;
                }
                else if (LineDir.x < 0 && (tgtX < minX || Mathf.Approximately(tgtX, minX)))
                {
                    LineDir = -LineDir;
                }
                // The sideways step starts here; moveDir is passed by ref, so the caller moves
                // along LineDir next.
                mTurningX = curPos.x;
                moveDir = LineDir;

                // sound
                mHitSound.Play();
            }
            else if (Mathf.Abs(moveDir.z) < 0.1f)
            {
                // Moving sideways: once the step from mTurningX reaches mTurnDist, x snaps to
                // exactly one step and the run turns along z. Example: turning at x 3 with step
                // 1.75 snaps to 4.75.
                float cur_turn_dist = Mathf.Abs(nextPos.x - mTurningX);
                if (cur_turn_dist > mTurnDist || Mathf.Approximately(cur_turn_dist, mTurnDist))
                {
                    nextPos.x = mTurningX + moveDir.x * mTurnDist; // re-set x base on turn
                    float _dist_min = Mathf.Abs(nextPos.z - minWorld.z);
                    // Closer to max z means the last run ended there, so the next run heads back
                    // toward min z.
                    if (Mathf.Abs(nextPos.z - maxWorld.z) < _dist_min)
                    {
                        moveDir = Vector3.back;
                    }
                    else
                    {
                        moveDir = Vector3.forward;
                    }
                    // 可能会突然转的情况，设置whole idealdist

                    if (mAttachedFarm != null && mIsSingle)
                    {
                        // 寻找最接近的可能的终点
                        float min_x = float.MaxValue;
                        // Same edge search as in TrySetPos, but here the spacing changes only when
                        // the lane lands exactly one body width from an edge.
                        for (int i = 0; i < mAttachedFarm.autoReaperWorldZones.Count-1; i++)
                        {
                            float _val = mAttachedFarm.autoReaperWorldZones[i].maxWorld.x;
                            if (Mathf.Abs(nextPos.x - _val) < Mathf.Abs(nextPos.x - min_x))
                            {
                                min_x = _val;
                            }
                        }
                        var dist = min_x - nextPos.x;
                        if (Mathf.Approximately(Mathf.Abs(dist), _blade_width))
                        {
                            bool dir_right = LineDir.x > 0;
                            bool newpos_right = dist > 0;
                            CalcIdealTurnDist(dir_right == newpos_right);
                        }
                    }
                }
            }
        }

        return nextPos;
    }

    void OnDrawGizmosSelected()
    {
        Vector3 _debug_minWorld = Vector3.zero;
        Vector3 _debug_maxWorld = Vector3.zero;

        // Single mode outlines whichever zone holds the reaper; outside all zones the corners stay
        // at zero.
        if (!mIsSingle)
        {
            _debug_minWorld = minWorld;
            _debug_maxWorld = maxWorld;
        }
        else
        {
            Vector3 curPos = transform.position;

            // 看看在哪个区域
            for (int i = 0; i < mAttachedFarm.autoReaperWorldZones.Count; i++)
            {
                Vector3 zoneMin = mAttachedFarm.autoReaperWorldZones[i].minWorld;
                Vector3 zoneMax = mAttachedFarm.autoReaperWorldZones[i].maxWorld;
                if (curPos.x >= zoneMin.x && curPos.x <= zoneMax.x && curPos.z >= zoneMin.z && curPos.z <= zoneMax.z)
                {
                    _debug_minWorld = zoneMin;
                    _debug_maxWorld = zoneMax;
                    break;
                }
            }
        }
        float fHigh = 0.3f;
        Vector3 p1 = new Vector3(_debug_minWorld.x, fHigh, _debug_minWorld.z);
        Vector3 p2 = new Vector3(_debug_minWorld.x, fHigh, _debug_maxWorld.z);
        Vector3 p3 = new Vector3(_debug_maxWorld.x, fHigh, _debug_maxWorld.z);
        Vector3 p4 = new Vector3(p3.x, p3.y, p1.z);
        Debug.DrawLine(p1, p2, Color.yellow);
        Debug.DrawLine(p1, p4, Color.yellow);
        Debug.DrawLine(p3, p2, Color.yellow);
        Debug.DrawLine(p3, p4, Color.yellow);

        float fTotalX = Mathf.Abs(_debug_maxWorld.x - _debug_minWorld.x);
        float _blade_width = GetBodyWidth();
        fHigh = 0;
        Vector3 leftStart = new Vector3(_debug_minWorld.x + _blade_width, fHigh, _debug_minWorld.z);
        Vector3 lineEnd = new Vector3(_debug_minWorld.x + _blade_width, fHigh, _debug_maxWorld.z);
        Debug.DrawLine(leftStart, lineEnd, Color.white);

        Vector3 rightStart = new Vector3(_debug_maxWorld.x - _blade_width, fHigh, _debug_minWorld.z);
        lineEnd = new Vector3(_debug_maxWorld.x - _blade_width, fHigh, _debug_maxWorld.z);
        Debug.DrawLine(rightStart, lineEnd, Color.white);

        // Lane lines follow CalcIdealTurnDist's count, but over the whole outlined width and
        // spaced by the current mTurnDist.
        float span = _blade_width * 2;
        int total_count = Mathf.CeilToInt((fTotalX - span) / span);
        for (int i = 1; i < total_count+1; i++)
        {
            Vector3 laneStart = new Vector3(_debug_minWorld.x + _blade_width + i * mTurnDist, fHigh, _debug_minWorld.z);
            lineEnd = new Vector3(_debug_minWorld.x + _blade_width + i * mTurnDist, fHigh, _debug_maxWorld.z);
            Debug.DrawLine(laneStart, lineEnd, Color.white);
        }
    }

}
