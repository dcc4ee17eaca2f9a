/*
 * Moves an ambient NPC over a graph of zWayPoint nodes with a MOVING/IDLE loop. InitNPC sets the
 * start waypoint and clip names. Update steps toward the target each frame, and on arrival
 * OnReachWayPoint picks the next state. GotoStateMove chooses the next waypoint once the current
 * one is reached. Land creatures alternate walking and idling on timers, while vehicles and birds
 * keep moving.
 */
using UnityEngine;

public class zWayPointNPC : MonoBehaviour
{

    public enum NPC_TYPE

    {
        HUMAN,//人类，出发，站立，走动
        ANIMAL, //动物，种类别一样，出发，站立，走动，停止
        BIRD, //飞禽，出发，飞
        ROAD_VEHICLE, //公路交通工具
        FARM_VEHICLE, //农场交通工具
    };

    public enum STATE
    {
        INIT,
        MOVING, //高速向路点行动
        IDLE, //乱走
    };

    //config
    private float moveSpeed = 1f;
    /// <summary>
    /// Maximum rotation per second in radians for RotateTowards; π rad/s means a full reversal
    /// takes one second.
    /// </summary>
    private float turnSpeed = 180 * Mathf.Deg2Rad; //弧度制
    /// <summary>
    /// Redrawn as an integer each time a state is entered: 30 to 59 for idle, 5 to 19 for moving,
    /// because the upper bound of the int Random.Range is exclusive.
    /// </summary>
    private float mStateDuration = 10f;

    public zWayPoint mCurTargetWayPoint;
    public STATE mCurState;
    public NPC_TYPE mNpcType;
    Animation mAnimation;

    string strWalk;
    string strIdle;

    float mInStateDuration; //idle或者moving哪种状态超过duration将转向另一个状态
    /// <summary>
    /// A value of 0 means no idle replay task is pending, which ClearTimer relies on.
    /// </summary>
    int mIdleActionTimer; //定时播放idle动作

    // Use this for initialization
    void Awake()
    {
        mAnimation = this.GetComponent<Animation>();
    }

    /// <summary>
    /// Birds 2 with turn speed unchanged, road vehicles 4 and farm vehicles 2 turning at 540°/s,
    /// animals 0.3–0.4, others 0.4–0.6. This runs on every move, so land creatures get a fresh
    /// speed each leg.
    /// </summary>
    void DetermineSpeed()
    {
        if (mNpcType == NPC_TYPE.BIRD)
        {
            moveSpeed = 2f;
        }
        else
        {
            if (mNpcType == NPC_TYPE.ROAD_VEHICLE)
            {
                moveSpeed = 4f;
                turnSpeed = 540 * Mathf.Deg2Rad;
            }
            else if (mNpcType == NPC_TYPE.FARM_VEHICLE)
            {
                moveSpeed = 2f;
                turnSpeed = 540 * Mathf.Deg2Rad;
            }
            else if (mNpcType == NPC_TYPE.ANIMAL)
            {
                moveSpeed = UnityEngine.Random.Range(0.3f, 0.4f);
            }
            else
            {
                moveSpeed = Random.Range(0.4f, 0.6f);
            }
            
        }
    }

    void Start()
    {
        DetermineSpeed();
    }

    bool IsReachWayPoint()
    {
        if (mCurTargetWayPoint == null) return true;

        // A squared distance under 0.01 means within 0.1 units.
        return (transform.position - mCurTargetWayPoint.transform.position).sqrMagnitude < 0.01f;
    }

    public void InitNPC(zWayPoint pt, string animSlotName, string animWalk, string animIdle, bool bRandomInitPos = true)
    {
        strWalk = animWalk;
        strIdle = animIdle;
        mCurTargetWayPoint = pt;

        if (IsLandCreature())
        {
            if (bRandomInitPos && mCurTargetWayPoint != null)
            {
                // Places the NPC a random fraction along the edge to a random neighbour, e.g. t
                // 0.25 is a quarter of the way from pt. This needs pt to have at least one
                // connection.
                int connIdx = UnityEngine.Random.Range(0, mCurTargetWayPoint.connectWayPoint.Length);
                Vector3 rdConn = mCurTargetWayPoint.connectWayPoint[connIdx].transform.position;
                float t = UnityEngine.Random.Range(0f, 1f);
                transform.position = Vector3.Lerp(pt.transform.position, rdConn, t);
                if (Random.Range(0f, 1f) > 0.5f)
                {
                    GotoStateIdle();
                }
                else
                {
                    GotoStateMove();
                }
            }
            else
            {
                transform.position = pt.transform.position;
                GotoStateIdle();
            }
        }
        else
        {
            // Vehicles and birds are only positioned here; Update's INIT branch starts them
            // moving.
            transform.position = pt.transform.position;
        }
    }

    void ClearTimer()
    {
        if (mIdleActionTimer != 0)
        {
            zTimer.Instance.StopScheduleTask(mIdleActionTimer);
            mIdleActionTimer = 0;
        }
    }

    void GotoStateIdle()
    {
        mCurState = STATE.IDLE;
        mStateDuration = UnityEngine.Random.Range(30, 60);
        if(mAnimation != null && mAnimation.GetClipCount()>1)
        {
            mAnimation.Play(strIdle, PlayMode.StopAll); //不要其它动作
        }
        
        mInStateDuration = 0f;

        // Cancels any earlier replay so each NPC has at most one pending.
        ClearTimer();

        // Uses a random time between 10% and 80% of mStateDuration (40 s gives 4 to 32 s). The
        // callback clears the handle and replays only if still idle.
        mIdleActionTimer = zTimer.Instance.RunScheduleTask(UnityEngine.Random.Range(mStateDuration * 0.1f, mStateDuration * 0.8f),
            1,
          (int timer) =>
          {
              mIdleActionTimer = 0;
              if(mCurState == STATE.IDLE && mAnimation!=null)
              {
                  mAnimation.Play(strIdle, PlayMode.StopAll);
              }
          });
    }

    void GotoStateMove()
    {
        DetermineSpeed();

        STATE preState = mCurState;
        mCurState = STATE.MOVING;

        // Resets only when entering MOVING from another state, so chained waypoint hops share one
        // walk spell.
        if (preState != mCurState)
        {
            mStateDuration = UnityEngine.Random.Range(5, 20);//走路持续时间
            mInStateDuration = 0f;
        }

        if (mAnimation != null && mAnimation.GetClipCount() > 1)
        {
            mAnimation.Play(strWalk, PlayMode.StopAll); //不要其它动作
        }

        if (mCurTargetWayPoint != null)
        {
            if (IsReachWayPoint())
            {

                {
                    if (mNpcType == NPC_TYPE.ANIMAL)
                    {
                        // Animals skip the graph and pick any sibling under the same parent,
                        // possibly the current waypoint.
                        int next = UnityEngine.Random.Range(0, mCurTargetWayPoint.transform.parent.childCount);
                        mCurTargetWayPoint = mCurTargetWayPoint.transform.parent.GetChild(next).GetComponent<zWayPoint>();
                    }
                    else
                    {
                        //选择下一个目标点
                        int next = Mathf.Min(mCurTargetWayPoint.connectWayPoint.Length - 1, UnityEngine.Random.Range(0, mCurTargetWayPoint.connectWayPoint.Length*100) / 100);
                        // The index is a random value from 0 to Length*100-1 divided by 100, e.g.
                        // Length 3 gives 0, 1 or 2. With no connections it is -1, this check
                        // fails, and the target stays.
                        if (next >= 0 && next < mCurTargetWayPoint.connectWayPoint.Length)
                        {
                            mCurTargetWayPoint = mCurTargetWayPoint.connectWayPoint[next];
                        }
                    }
                }
            }
        }
    }

    bool IsLandCreature()
    {
        return mNpcType == NPC_TYPE.HUMAN || mNpcType == NPC_TYPE.ANIMAL;
    }

    void OnReachWayPoint()
    {
        if (mNpcType == NPC_TYPE.ROAD_VEHICLE || mNpcType == NPC_TYPE.FARM_VEHICLE
            || mNpcType == NPC_TYPE.BIRD)
        {
            GotoStateMove(); //飞行移动不停
        }
        else
        {
            if (strWalk.Length > 0)
            {
                GotoStateMove();
            }
            else
            {
                GotoStateIdle();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;

        if (mCurState == STATE.MOVING)
        {
            if (mCurTargetWayPoint != null)
            {
                transform.position = Vector3.MoveTowards(transform.position, mCurTargetWayPoint.transform.position, moveSpeed * deltaTime);
                Vector3 dir = (mCurTargetWayPoint.transform.position - transform.position);
                dir.y = 0;
                transform.forward = Vector3.RotateTowards(transform.forward, dir.normalized, turnSpeed * deltaTime, 0f);
                if (IsReachWayPoint())
                {
                    OnReachWayPoint();
                }
                else
                {
                    // Idles mid-edge when the walk spell runs out; the target is kept, so the next
                    // move resumes toward it.
                    if (IsLandCreature() && mInStateDuration > mStateDuration)
                    {
                        GotoStateIdle();
                    }
                }
            }
        }
        else if (mCurState == STATE.IDLE)
        {
            if (mNpcType == NPC_TYPE.ROAD_VEHICLE || mNpcType == NPC_TYPE.FARM_VEHICLE
            || mNpcType == NPC_TYPE.BIRD)
            {
                GotoStateMove(); //飞行移动不停
            }
            else
            {
                if (mInStateDuration > mStateDuration)
                {
                    if (strWalk.Length > 0)
                    {
                        GotoStateMove();
                    }
                    else
                    {
                        GotoStateIdle();
                    }
                }
            }

        }
        else
        {
            // INIT resolves on the first frame through OnReachWayPoint.
            OnReachWayPoint();
        }

        // Added after any state change, so a newly entered state begins at this frame's deltaTime
        // rather than 0.
        mInStateDuration += deltaTime;
    }
}
