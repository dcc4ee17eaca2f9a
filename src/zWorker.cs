/*
 * Animates a worker who carries boxes to a transporter, deriving the pose each frame from the
 * transporter state and its timestamps in zUserData. SetID must run before the first Update,
 * because every state branch asks mFarm for target positions. On entry to each state, start and
 * end points are captured using mLastHandled. LastFrame_SubState makes SetAnimState run only when
 * the sub-step changes. A realtime timer plays random idle fidgets, and LateUpdate keeps the
 * camera on the worker during one guide step.
 */
using UnityEngine;

public class zWorker : MonoBehaviour
{
	public Vector3 positionReady;
	public Vector3 positionTransporter;

    private GameObject fxSpeedUp;
    public GameObject mBoxObj;
	
	/// <summary>
	/// Captured on entry to each transporter state and used as interpolation endpoints. mEndPos2 is
	/// the transporter-side target during FETCHING_BOX.
	/// </summary>
	private Vector3 mStartPos;
	private Vector3 mEndPos;
    private Vector3 mEndPos2;
    private Vector3 mBoxStartWorldPos;

    private int ID;
    private int mFarmId;
	
	private zFarmLand mFarm;

    public float moveSpeed = 0.3f;
    /// <summary>
    /// A value above zero is a realtime timestamp for the next idle fidget; zero or -1 means no
    /// fidget is pending.
    /// </summary>
    private float next_idle_action_time = -1;

    /// <summary>
    /// Compared with the current state to detect the first frame of each state.
    /// </summary>
    private zUserData.TRANSPORTOR.TRANSPORTER_STATE mLastHandled = zUserData.TRANSPORTOR.TRANSPORTER_STATE.INVALID;
    enum SUB_STATE
    { 
        SUB_INVALID = -1,
        SUB_READY,
        SUB_WALK_TO_BOX,
        SUB_STAY_IN_BOX,
        SUB_WALK_TO_TRANS,
        SUB_LOAD_TO_TRANS,
        SUB_BACK_TO_ORIG,
        SUB_TURNING,
    };
    /// <summary>
    /// Remembers the sub-step of the last frame so that animation and idle settings change only on
    /// transitions.
    /// </summary>
    SUB_STATE LastFrame_SubState = SUB_STATE.SUB_INVALID;

    /// <summary>
    /// The FETCHING_BOX timings add up: 1.75 + 0.35 + 1.4 = 3.5 = total_time, which ends at
    /// state_end_timestamp.
    /// </summary>
    const float total_time = 3.5f;
    const float time_walk_to_box = 1.75f;
    const float time_wait_at_box = 0.35f;
    const float time_walk_to_trans = 1.4f;
    const float time_back_to_orig = 1.0f;

    public void SetBoxStartPos(Vector3 boxStartPos)
    {
        mBoxStartWorldPos = boxStartPos;
    }

    public void SetID( zFarmLand farmObj, int id )
	{
        ID = id;
        mFarmId = zGameLogic.Instance().GetCurFarmID();
		mFarm = farmObj;
		// The worker starts at the READY target for its ID.
		this.transform.position = mFarm.GetWorkerTargetPos( ID, zFarmLand.Work_Step.READY );

        zResourceManager.Instance.LoadSync(zConfig.path_fx_banyungong, (o) =>
        {
            fxSpeedUp = GameObject.Instantiate(o, transform, false) as GameObject;
            fxSpeedUp.SetActive(false);
        });
    }

    public int GetID()
    {
        return ID;
    }

    /// <summary>
    /// Two turns per second as a RotateTowards step. FETCHING_BOX multiplies it by 10 to turn
    /// almost at once.
    /// </summary>
    float TurnSpeedDelta()
	{
		return Mathf.PI * 4 * Time.deltaTime;
	}

	void PlayActionGoToState(Animator animator, string stateName, int layer = 0, float transitionDuration = -1f)
	{
		float normalizedTime = float.NegativeInfinity;
		// Update(0) refreshes state info. If a transition is in progress, the worker jumps to its
		// target state first, so the CrossFade starts from a settled state.
		animator.Update(0f);
		int nextStateHash = animator.GetNextAnimatorStateInfo(layer).fullPathHash;
		if(nextStateHash == 0) {
			animator.CrossFade(stateName, transitionDuration, layer, normalizedTime);
		} else {
			animator.Play(nextStateHash, layer);
			animator.Update(0f);
			animator.CrossFade(stateName, transitionDuration, layer, normalizedTime);
		}
	}

	public void SetAnimState( bool bCarry, bool bWalk)
	{
		Animator _animator = this.GetComponentInChildren<Animator>();
		int layer = 0;
	
		// Carrying without walking keeps the "Idle" state name, but "holding" still follows
		// bCarry. The box object is shown only while carrying.
		_animator.SetBool("holding", bCarry);
        _animator.SetFloat("speed", bWalk ? moveSpeed : 0);

        string _stateName = "Idle";
		if(bCarry && bWalk)
		{
			_stateName = "CarryWalk";
		}
		else if(!bCarry && bWalk)
		{
			_stateName = "NormalWalk";
		}

		PlayActionGoToState(_animator, _stateName, layer, 0.1f);

        if (mBoxObj != null)
        {
            mBoxObj.SetActive(bCarry);
        }
	}

    public float TimeTurning()
	{
		return 0.2f;
	}

    void StartIdleAction()
    {
        Animator _animator = this.GetComponentInChildren<Animator>();
        if (_animator)
        {
            // SetNextIdle(true) schedules 2–5 s ahead and the extra 3–5 s is added on top, so the
            // next fidget comes 5–10 s later.
            PlayActionGoToState(_animator, "Idle02", 0, 0.1f);
            SetNextIdle(true);
            next_idle_action_time += UnityEngine.Random.Range(3.0f, 5.0f);
        }
    }

    public float TimeToPos(Vector3 targetPos)
    {
        // Straight-line distance over moveSpeed; for example, 0.6 units at 0.3 takes 2 s.
        return (transform.position - targetPos).magnitude / moveSpeed;
    }

    public void SetNextIdle( bool bEnable )
    {
        next_idle_action_time = bEnable ? ( Time.realtimeSinceStartup + UnityEngine.Random.Range(2.0f, 5.0f) ) : -1f;
    }

    // Use this for initialization
    void Start()
	{
        // Requires a child with this exact name. It is reset to the carry offset used at the end
        // of the box pickup.
        mBoxObj = transform.Find("xiangzi").gameObject;
        mBoxObj.transform.localPosition = zConfig.fix_worker_carry_offset;
    }

	void UpdateWorkerBehaviourWithTransportState()
	{
        zUserData.TRANSPORTOR transData = zUserData.Instance.GetTransporterOfFarm(mFarmId, ID);
        double nowTime = zTimeUtil.GetNowUtcTime();
        
        // The pose is recomputed from stored data every frame, so it stays correct after pauses or
        // lost frames.
        var _transState = transData.cur_state;
        switch (_transState)
        {
            case zUserData.TRANSPORTOR.TRANSPORTER_STATE.CAN_LOAD:
                if(mLastHandled != transData.cur_state)
                {
                    //on-enter condition
                    mStartPos = this.transform.position;
                    mEndPos = mFarm.GetWorkerTargetPos(ID, zFarmLand.Work_Step.READY);
                }

                //Update
                this.transform.position = mStartPos;
                this.transform.forward = Vector3.left;

                if (LastFrame_SubState != SUB_STATE.SUB_READY)
                {
                    SetAnimState(false, false);
                    SetNextIdle(true);
                }
                LastFrame_SubState = SUB_STATE.SUB_READY;
                break;
		case zUserData.TRANSPORTOR.TRANSPORTER_STATE.FETCHING_BOX:
            {
                if (mLastHandled != transData.cur_state)
                {
                    //on-enter condition
                    mStartPos = this.transform.position;
                    mEndPos = mFarm.GetWorkerTargetPos(ID, zFarmLand.Work_Step.GOTO_PACKAGE);
                    mEndPos2 = mFarm.GetWorkerTargetPos(ID, zFarmLand.Work_Step.GOTO_TRANS);
                }

                //Update
                const double fTotalTime = total_time;
                // Example: state_end 1003.5 gives a start of 1000. At now 1001.0 the worker is
                // 1.0/1.75 ≈ 0.57 of the way to the box. At 1001.9 it waits, with the box lerp at
                // (1.9-1.75)/0.35 ≈ 0.43. At 1002.8 it is (2.8-2.1)/1.4 = 0.5 of the way to the
                // transporter.
                double localStartTime = transData.state_end_timestamp - fTotalTime;
                double localRelateTime = nowTime - localStartTime;
                if (localRelateTime < time_walk_to_box)    //range of walk_to_box
                {
                    if (LastFrame_SubState != SUB_STATE.SUB_WALK_TO_BOX)
                    {
                        SetAnimState(false, true);
                        SetNextIdle(false);
                    }

                    float ratio1 = (float)localRelateTime / time_walk_to_box;
                    this.transform.position = Vector3.Lerp(mStartPos, mEndPos, ratio1);
                    this.transform.forward = Vector3.RotateTowards(this.transform.forward, Vector3.right, TurnSpeedDelta() * 10, 0);

                    LastFrame_SubState = SUB_STATE.SUB_WALK_TO_BOX;
                }
                else if (localRelateTime < time_walk_to_box + time_wait_at_box)       //range of waiting at box
                {
                    if (LastFrame_SubState != SUB_STATE.SUB_STAY_IN_BOX)
                    {
                        SetAnimState(true, false);
                        SetNextIdle(false);
                    }

                    if (mBoxObj != null)
                    {
                        float ratio2 = (float)(localRelateTime - time_walk_to_box) / time_wait_at_box;
                        // The box moves from its world start point, converted into this worker's
                        // local space, to the carry offset.
                        mBoxObj.transform.localPosition = Vector3.Lerp(transform.InverseTransformPoint(mBoxStartWorldPos), zConfig.fix_worker_carry_offset, ratio2);
                    }
                    
					// mStartPos is moved to the box point so that the walk to the transporter
					// starts there.
					mStartPos = mEndPos;
                    this.transform.position = mEndPos;
                    this.transform.forward = Vector3.right;
                    LastFrame_SubState = SUB_STATE.SUB_STAY_IN_BOX;
				}
                else if (localRelateTime <= fTotalTime) //range of walk_to_transporter
                {
                    if (LastFrame_SubState != SUB_STATE.SUB_WALK_TO_TRANS)
                    {
                        SetAnimState(true, true);
                        SetNextIdle(false);
                    }

                    float ratio3 = (float)(localRelateTime - time_wait_at_box - time_walk_to_box) / time_walk_to_trans;
                    this.transform.position = Vector3.Lerp(mStartPos, mEndPos2, ratio3);
                    this.transform.forward = Vector3.RotateTowards(this.transform.forward,  Vector3.left, TurnSpeedDelta() * 10, 0);

                    LastFrame_SubState = SUB_STATE.SUB_WALK_TO_TRANS;
                }
                break;
            }
		case zUserData.TRANSPORTOR.TRANSPORTER_STATE.PUT_BOX_IN_TRUCK:
            {
                if (mLastHandled != transData.cur_state)
                {
                    //on-enter condition
                    mStartPos = mFarm.GetWorkerTargetPos(ID, zFarmLand.Work_Step.READY);
                    mEndPos = mFarm.GetWorkerTargetPos(ID, zFarmLand.Work_Step.GOTO_TRANS);
                }

                /************ Update ***************/
                this.transform.position = mEndPos;
                this.transform.forward = Vector3.left;

                double _loadTime = zUserData.Instance.GetTransporterLoadTime(mFarmId, ID);
                double localStartTime = transData.state_end_timestamp - _loadTime;
                double localRelateTime = nowTime - localStartTime;

                // The circle progress shows only within the load time; for example, a load time of
                // 4 and 1 s elapsed gives 0.25.
                if (localRelateTime <= _loadTime)
                {
                    float fRatio = (float)(localRelateTime / _loadTime);
                    zUIPateMan.Instance.SetCircleProgress("Worker_Loading_" + ID, transform, Vector3.up * 1.2f, fRatio);

                    if (LastFrame_SubState != SUB_STATE.SUB_LOAD_TO_TRANS)
                    {
                        SetAnimState(false, false);
                        SetNextIdle(false);
                    }
                }
                else
                {
                    if (LastFrame_SubState != SUB_STATE.SUB_LOAD_TO_TRANS)
                    {
                        SetAnimState(false, false);
                        SetNextIdle(false);
                    }
                }
                LastFrame_SubState = SUB_STATE.SUB_LOAD_TO_TRANS;
                break;
            }
		case zUserData.TRANSPORTOR.TRANSPORTER_STATE.CD:
                if (mLastHandled != transData.cur_state)
                {
                    //on-enter condition
                    mStartPos = this.transform.position;
                    mEndPos = mFarm.GetWorkerTargetPos(ID, zFarmLand.Work_Step.READY);
                }

                // CD timing counts from the state's begin timestamp. The worker walks back to
                // READY for 1 s, then stands and turns left.
                var phase_beg_time = transData.state_begin_timestamp;
                double relativeTime = nowTime - phase_beg_time;

                //Update
                if (relativeTime <= time_back_to_orig)
                {
                    if (LastFrame_SubState != SUB_STATE.SUB_BACK_TO_ORIG)
                    {
                        SetAnimState(false, true);
                        SetNextIdle(false);
                    }
                    
                    float ratio = (float)relativeTime / time_back_to_orig;
                    this.transform.position = Vector3.Lerp(mStartPos, mEndPos, ratio);
                    this.transform.forward = Vector3.right;

                    LastFrame_SubState = SUB_STATE.SUB_BACK_TO_ORIG;
				}
				else
				{
                    if (LastFrame_SubState != SUB_STATE.SUB_TURNING)
                    {
                        SetAnimState(false, false);
                        SetNextIdle(true);
                    }

                    this.transform.position = mEndPos;
					this.transform.forward = Vector3.RotateTowards(this.transform.forward, Vector3.left, TurnSpeedDelta(), 0.0f);

                    LastFrame_SubState = SUB_STATE.SUB_TURNING;
                }
				break;
		}

		// The loading circle is set only in PUT_BOX_IN_TRUCK, so it is removed on the first frame
		// after leaving that state.
		if(mLastHandled != transData.cur_state)
		{
            if(mLastHandled == zUserData.TRANSPORTOR.TRANSPORTER_STATE.PUT_BOX_IN_TRUCK)
            { 
		        zUIPateMan.Instance.RemoveCircleProgress( "Worker_Loading_" + ID );
            }
		}

		mLastHandled = transData.cur_state;
	}

	// Update is called once per frame
	void Update()
	{
        //deal idle action list
        if (next_idle_action_time > 0 && Time.realtimeSinceStartup >= next_idle_action_time)
        {
            // Cleared before StartIdleAction so it fires once. If no Animator is found it stays 0,
            // which disables fidgets.
            next_idle_action_time = 0;
            StartIdleAction();
        }
        
        UpdateWorkerBehaviourWithTransportState();

        if(fxSpeedUp != null)
        {
            int buff_scale = zUserData.Instance.GetBuff(zUserData.BUFF_TYPE.ALL_TRANSPORTS_LOAD_SPEEDUP).GetBuffScale();
            // The speed-up effect is visible while the all-transports load buff scale is above 1.
            fxSpeedUp.SetActive(buff_scale > 1);
        }
	}

    void LateUpdate()
    {
        // While the guide targets "camera_to_worker", the camera and mask focus snap to one unit
        // above the worker after it has moved this frame. This does not happen while the state is
        // CAN_LOAD.
        if (!zUserData.Instance.IsGuideFinished() && zUIGuideMan.Instance.FollowTarget == "camera_to_worker")
        {
            var transData = zUserData.Instance.GetTransporterOfFarm(mFarmId, ID);
            if (transData.cur_state != zUserData.TRANSPORTOR.TRANSPORTER_STATE.CAN_LOAD)
            {
                Vector3 pos = transform.position + Vector3.up;
                zFollowCamera.Instance.FastSetPos(pos);
                zUIGuideMan.Instance.SetMaskFocus(pos);
            }
        }
    }
}
