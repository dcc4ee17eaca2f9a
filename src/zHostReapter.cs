/*
 * Controls the player's reaper. Each frame a one-finger drag sets a camera-relative direction at
 * full speed, while a click or no touch stops it; outside auto mode, a change between moving and
 * still raises an event. The GetNextMovePos override keeps the reaper inside the attached farm's
 * plant rect. In auto mode it steers toward the nearest normal plant or bounces off the wall, and
 * in manual mode it slides along the wall. The Refresh methods pull speed and model parts from
 * user data.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class zHostReapter : zReaperBase
{
	private void Start()
	{
		Init();
		mIsHostReaper = true;
		PrepareClick("HostReaperClick");
	}

	private void Update()
	{
		// Compared with the state after input, so the event fires only on a change.
		bool wasMoving = m_curRealSpeed > float.Epsilon;
		if (zTouchManager.Instance != null)
		{
			if (zTouchManager.Instance.IsClick())
			{
				m_curRealSpeed = 0f;
			}
			else if (zTouchManager.Instance.IsOneFingerTouching())
			{
				Vector3 axisRatio = zTouchManager.Instance.GetAxisRatio();
				Vector3 forward = Camera.main.transform.forward;
				forward.y = 0f;
				forward.Normalize();
				// Screen up maps to camera forward on the ground plane, screen right to camera
				// right.
				Vector3 touchDir = forward * axisRatio.y + Camera.main.transform.right * axisRatio.x;
				touchDir.Normalize();
				// Turns from the current facing toward the drag; t = 30 * deltaTime reaches 1 at
				// frames of about 33 ms, where the turn snaps fully.
				mMoveDir = Vector3.Slerp(transform.forward, touchDir, 30f * Time.deltaTime);
				mMoveDir.y = 0f;
				mMoveDir.Normalize();
				m_curRealSpeed = GetCurSpeedMax();
			}
			else
			{
				m_curRealSpeed = 0f;
			}
		}
		bool isMoving = m_curRealSpeed > float.Epsilon;
		// In auto mode, speed changes raise no event.
		if (isMoving != wasMoving && !IsAutoMode())
		{
			zEventManager.Instance.RaiseEvent(zEventManager.cur_scene_host_reaper_move_state, null);
		}
		m_EngineLevel = isMoving ? 1 : 0;
		UpdateReaperLogic();
	}

	public void UpdateHostAutoOrManually()
	{
		workingMode = zUserData.Instance.host_reaper_cur_state;
		// The camera follows only in manual mode; other states clear its target.
		zFollowCamera.Instance.SetTarget((workingMode == zUserData.REAPER_WORK_STATE.Working_Manually) ? transform : null);
	}

	public bool IsAutoMode()
	{
		return workingMode == zUserData.REAPER_WORK_STATE.Working_Auto;
	}

	public void RefreshMoveSpeedBase()
	{
		float hostBladeSpeed = zUserData.Instance.GetHostBladeSpeed();
		float hostWheelSpeed = zUserData.Instance.GetHostWheelSpeed();
		// The base speed is the sum of the blade and wheel speeds.
		SetMoveSpeedBase(hostBladeSpeed + hostWheelSpeed);
	}

	public void RefreshModel(Action cb)
	{
		SetModel(zUserData.Instance.GetHostReaperBodyPath(), zUserData.Instance.GetHostReaperBladePath(), zUserData.Instance.GetHostReaperWheelPath(), delegate
		{
			if (cb != null)
			{
				cb();
			}
		});
	}

	protected override Vector3 GetNextMovePos(ref Vector3 moveDir)
	{
		Vector3 step = moveDir * m_curRealSpeed * Time.deltaTime;
		Vector3 startPos = transform.position;
		Vector3 nextPos = startPos + step;
		if (mAttachedFarm != null)
		{
			float bodyWidth = GetBodyWidth();
			Vector3 minPos = mAttachedFarm.gameObject.transform.TransformPoint(new Vector3(mAttachedFarm.plantRect.min.x, 0f, mAttachedFarm.plantRect.min.y));
			Vector3 maxPos = mAttachedFarm.gameObject.transform.TransformPoint(new Vector3(mAttachedFarm.plantRect.max.x, 0f, mAttachedFarm.plantRect.max.y));
			// Touching the x side within one body width. plantRect.y maps to the farm's local z, as
			// where the plants are laid out.
			bool atXWall = nextPos.x <= minPos.x + bodyWidth || nextPos.x >= maxPos.x - bodyWidth;
			bool atZWall = nextPos.z <= minPos.z + bodyWidth || nextPos.z >= maxPos.z - bodyWidth;
			if (atXWall || atZWall)
			{
				Vector3 axisScale = Vector3.one;
				if (workingMode == zUserData.REAPER_WORK_STATE.Working_Auto)
				{
					// Auto mode: aim at the nearest plant in NORMAL state, compared by squared
					// distance.
					zPlantData[] plantDatas = mAttachedFarm.GetPlantDatas();
					int count = plantDatas.Length;
					Vector3 curPos = transform.position;
					zPlantData nearest = null;
					for (int i = 0; i < count; i++)
					{
						zPlantData plant = plantDatas[i];
						if (plant != null && plant.State == zPlantData.PLANT_STATE.NORMAL)
						{
							if (nearest != null && !((plant.m_Position - curPos).sqrMagnitude < (nearest.m_Position - curPos).sqrMagnitude))
							{
								continue;
							}
							nearest = plant;
						}
					}
					if (nearest != null)
					{
						moveDir = nearest.m_Position - curPos;
						moveDir.y = 0f;
						moveDir.Normalize();
						// A direction within about 18 degrees of the wall's axis is snapped onto
						// that axis, so the reaper runs along the wall rather than into it.
						if (atXWall && Mathf.Abs(Vector3.Dot(moveDir, Vector3.forward)) > 0.95f)
						{
							moveDir = Vector3.Project(moveDir, Vector3.forward);
							moveDir.Normalize();
						}
						if (atZWall && Mathf.Abs(Vector3.Dot(moveDir, Vector3.right)) > 0.95f)
						{
							moveDir = Vector3.Project(moveDir, Vector3.right);
							moveDir.Normalize();
						}
					}
					else
					{
						// No plant left: reflect off each wall touched, then turn by a random
						// angle of up to 30 degrees either way.
						Vector3 bounceDir = new Vector3(moveDir.x, 0f, moveDir.z);
						if (atXWall)
						{
							bounceDir.x = -bounceDir.x;
						}
						if (atZWall)
						{
							bounceDir.z = -bounceDir.z;
						}
						moveDir = Quaternion.AngleAxis(UnityEngine.Random.Range(-30f, 30f), Vector3.up) * bounceDir;
					}
				}
				else
				{
					// Manual mode at a corner: no movement this frame, and the facing is snapped
					// onto z unless it is already on an axis.
					if (atXWall && atZWall)
					{
						moveDir = transform.forward;
						if (!Mathf.Approximately(Mathf.Abs(Vector3.Dot(moveDir, Vector3.forward)), 1f) && !Mathf.Approximately(Mathf.Abs(Vector3.Dot(moveDir, Vector3.right)), 1f))
						{
							moveDir = Vector3.Project(moveDir, Vector3.forward);
						}
						axisScale = Vector3.zero;
					}
					else if (atXWall)
					{
						// At one wall, the component toward it is dropped so the reaper slides;
						// driving straight into the wall leaves a zero vector and no motion.
						moveDir.x = 0f;
						axisScale.x = 0f;
					}
					else if (atZWall)
					{
						moveDir.z = 0f;
						axisScale.z = 0f;
					}
					moveDir.Normalize();
				}
				// The step is rebuilt from the corrected direction, and axisScale zeroes the
				// blocked axes.
				step = Vector3.Scale(moveDir, axisScale) * m_curRealSpeed * Time.deltaTime;
				nextPos = startPos + step;
				mHitSound.Play();
			}
		}
		return nextPos;
	}

	private void OnGUI()
	{
		OnGUIBase();
	}
}
