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
		// Moving-state before input, compared after input to detect start and stop.
		bool flag = m_curRealSpeed > float.Epsilon;
		if (zTouchManager.Instance != null)
		{
			// A tap stops the reaper instead of steering it.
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
				Vector3 vector = forward * axisRatio.y + Camera.main.transform.right * axisRatio.x;
				vector.Normalize();
				// Turns at up to 30 times the frame time toward the touch direction. At 30 fps
				// that ratio reaches 1, an instant turn.
				mMoveDir = Vector3.Slerp(base.transform.forward, vector, 30f * Time.deltaTime);
				mMoveDir.y = 0f;
				mMoveDir.Normalize();
				m_curRealSpeed = GetCurSpeedMax();
			}
			else
			{
				m_curRealSpeed = 0f;
			}
		}
		bool flag2 = m_curRealSpeed > float.Epsilon;
		// The move-state event is raised only on a start or stop change, and only in manual mode.
		if (flag2 != flag && !IsAutoMode())
		{
			zEventManager.Instance.RaiseEvent(zEventManager.cur_scene_host_reaper_move_state, null);
		}
		m_EngineLevel = (flag2 ? 1 : 0);
		UpdateReaperLogic();
	}

	public void UpdateHostAutoOrManually()
	{
		workingMode = zUserData.Instance.host_reaper_cur_state;
		zFollowCamera.Instance.SetTarget((workingMode == zUserData.REAPER_WORK_STATE.Working_Manually) ? base.transform : null);
	}

	public bool IsAutoMode()
	{
		return workingMode == zUserData.REAPER_WORK_STATE.Working_Auto;
	}

	public void RefreshMoveSpeedBase()
	{
		float hostBladeSpeed = zUserData.Instance.GetHostBladeSpeed();
		float hostWheelSpeed = zUserData.Instance.GetHostWheelSpeed();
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
		Vector3 a = moveDir * m_curRealSpeed * Time.deltaTime;
		Vector3 position = base.transform.position;
		Vector3 vector = position + a;
		if (mAttachedFarm != null)
		{
			float bodyWidth = GetBodyWidth();
			Vector3 vector2 = mAttachedFarm.gameObject.transform.TransformPoint(new Vector3(mAttachedFarm.plantRect.min.x, 0f, mAttachedFarm.plantRect.min.y));
			Vector3 vector3 = mAttachedFarm.gameObject.transform.TransformPoint(new Vector3(mAttachedFarm.plantRect.max.x, 0f, mAttachedFarm.plantRect.max.y));
			// Touching the x side within one body width. plantRect.y maps to the farm's local z, as
			// where the plants are laid out.
			bool flag = vector.x <= vector2.x + bodyWidth || vector.x >= vector3.x - bodyWidth;
			bool flag2 = vector.z <= vector2.z + bodyWidth || vector.z >= vector3.z - bodyWidth;
			if (flag || flag2)
			{
				Vector3 one = Vector3.one;
				// Auto mode heads for the nearest mature plant. The direction snaps to the wall
				// axis if it is within about 18 degrees of it.
				if (workingMode == zUserData.REAPER_WORK_STATE.Working_Auto)
				{
					zPlantData[] plantDatas = mAttachedFarm.GetPlantDatas();
					int num = plantDatas.Length;
					Vector3 vector4 = base.transform.position;
					zPlantData zPlantData2 = null;
					for (int num2 = 0; num2 < num; num2++)
					{
						zPlantData zPlantData3 = plantDatas[num2];
						if (zPlantData3 != null && zPlantData3.State == zPlantData.PLANT_STATE.NORMAL)
						{
							if (zPlantData2 != null && !((zPlantData3.m_Position - vector4).sqrMagnitude < (zPlantData2.m_Position - vector4).sqrMagnitude))
							{
								continue;
							}
							zPlantData2 = zPlantData3;
						}
					}
					if (zPlantData2 != null)
					{
						moveDir = zPlantData2.m_Position - vector4;
						moveDir.y = 0f;
						moveDir.Normalize();
						if (flag && Mathf.Abs(Vector3.Dot(moveDir, Vector3.forward)) > 0.95f)
						{
							moveDir = Vector3.Project(moveDir, Vector3.forward);
							moveDir.Normalize();
						}
						if (flag2 && Mathf.Abs(Vector3.Dot(moveDir, Vector3.right)) > 0.95f)
						{
							moveDir = Vector3.Project(moveDir, Vector3.right);
							moveDir.Normalize();
						}
					}
					else
					{
						Vector3 vector6 = new Vector3(moveDir.x, 0f, moveDir.z);
						if (flag)
						{
							vector6.x = 0f - vector6.x;
						}
						if (flag2)
						{
							vector6.z = 0f - vector6.z;
						}
						// With no mature plant, it bounces off the wall with a random spread of
						// ±30 degrees.
						moveDir = Quaternion.AngleAxis(UnityEngine.Random.Range(-30f, 30f), Vector3.up) * vector6;
					}
				}
				else
				{
					// Manual mode in a corner: movement is zeroed for this frame through the scale
					// vector.
					if (flag && flag2)
					{
						moveDir = base.transform.forward;
						if (!Mathf.Approximately(Mathf.Abs(Vector3.Dot(moveDir, Vector3.forward)), 1f) && !Mathf.Approximately(Mathf.Abs(Vector3.Dot(moveDir, Vector3.right)), 1f))
						{
							moveDir = Vector3.Project(moveDir, Vector3.forward);
						}
						one = Vector3.zero;
					}
					else if (flag)
					{
						// Manual mode slides along the wall, because the movement into it is
						// removed.
						moveDir.x = 0f;
						one.x = 0f;
					}
					else if (flag2)
					{
						moveDir.z = 0f;
						one.z = 0f;
					}
					moveDir.Normalize();
				}
				// Recomputes the step with the corrected direction. Only this corrected step is
				// applied.
				a = Vector3.Scale(moveDir, one) * m_curRealSpeed * Time.deltaTime;
				vector = position + a;
				mHitSound.Play();
			}
		}
		return vector;
	}

	private void OnGUI()
	{
		OnGUIBase();
	}
}
