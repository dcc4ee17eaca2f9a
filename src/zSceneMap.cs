/*
 * Provides the shared scene behaviour for maps: scene readiness, a first-time ad load, and
 * per-touch handling of clicks, pinch zoom and one-finger camera panning. OnChangedMap must run
 * before HandleTouchManager does anything, because it sets m_bSceneIsReady. Clicks are resolved by
 * a physics raycast against the CLICK_ENTRY layer and dispatched to UI panels by collider tag.
 * Zoom and pan act on the zFollowCamera singleton.
 */
using UnityEngine;
using System;

public class zSceneMap : MonoBehaviour
{
	/// <summary>
	/// Stays false until OnChangedMap runs, so HandleTouchManager ignores all input before that.
	/// </summary>
	protected bool m_bSceneIsReady;

	public virtual void OnChangedMap()
	{
		m_bSceneIsReady = true;
		zTouchManager.Instance.ClearTouch();

		// s_bFirstTime is static, so the ad load is attempted only on the first OnChangedMap call
		// among all zSceneMap instances.
		if (s_bFirstTime)
		{
			s_bFirstTime = false;
			zSDKManager.Instance.TryLoadAD();
		}
	}
	public virtual void BeforeExitScene()
	{
	}
	public virtual void CleanUp()
	{
	}

	/// <summary>
	/// Pan limits as (min, max): range_hori clamps world x and range_vert clamps world z of the
	/// camera rig.
	/// </summary>
	protected Vector2 range_hori = new Vector2(-8, 8);
	protected Vector2 range_vert = new Vector2(-8, 10);
	protected virtual void HandleTouchManager()
	{
		if(!m_bSceneIsReady)
		{
			return;
		}

		if(zTouchManager.Instance != null)
		{
			if(zTouchManager.Instance.IsClick())
			{
				// Clicks are swallowed while the host reaper is in the current farm and not in
				// Working_Auto.
				if(zUserData.Instance.host_reaper_cur_state != zUserData.REAPER_WORK_STATE.Working_Auto
				   && zUserData.Instance.host_reaper_in_farmId == zGameLogic.Instance().GetCurFarmID())
				{
					return;
				}
				
				Ray lastTouchRay = Camera.main.ScreenPointToRay(zTouchManager.Instance.GetLastPos());
				RaycastHit raycastHit;
				if(Physics.Raycast(lastTouchRay, out raycastHit, float.PositiveInfinity, LayerMask.GetMask("CLICK_ENTRY")))
				{
                    string clickTag = raycastHit.collider.gameObject.tag;
					// Tags are matched with Contains in this order, so the first matching branch
					// wins.
					if(clickTag.Contains("HostReaperClick"))
					{
						zUIMan.Instance().ShowUI("ui/prefabs/ui_reaper_main");
					}
					else if(clickTag.Contains("AutoReaperClick"))
					{
						zUIMan.Instance().ShowFarmProps(3);
					}
					else if(clickTag.Contains("TransClick_0"))
					{
						zUIMan.Instance().ShowFarmProps(1);
					}
					else if(clickTag.Contains("TransClick_1"))
					{
						zUIMan.Instance().ShowFarmProps(2);
					}
					else if(clickTag.Contains("BoxClick"))
					{
						zUIMan.Instance().ShowFarmProps(0);
					}

					// Checked by object name, separately from the tag chain, so it can run after
					// one of the tag branches above.
					if(raycastHit.collider.gameObject.name == "RichManClick" && zUserData.Instance.IsEncourageUnlocked() )
					{
						ui_mainmenu_hud._HandleEncourage(zEncourageReward.ENCOURAGE_TYPE.DOUBLE_PRICE);
						return;
					}
				}
			}
			else if(zTouchManager.Instance.IsZoom())
			{
				float _delta = zTouchManager.Instance.GetZoomDelta();
				zFollowCamera.Instance.ZoomCamera(_delta);

				// The zoom distance is stored in user data only when the current farm id is
				// non-zero.
				if(zGameLogic.Instance().GetCurFarmID() != 0)
				{
					zUserData.Instance.camera_dist = zFollowCamera.Instance.GetCameraDist();
				}
			}
			else if(zFollowCamera.Instance.GetTarget() == null && zTouchManager.Instance.IsOneFingerTouching())
			{
				Vector3 _delta = zTouchManager.Instance.GetFrameDelta();
				// Drags whose frame delta has a length of 3 or less are ignored (squared length
				// 9).
				if (_delta.sqrMagnitude > 9f)
				{
					// Forward is flattened to the ground plane so that a vertical drag slides the
					// camera across the map instead of tilting it.
					Vector3 _forw = Camera.main.transform.forward;
                    _forw.y = 0;
					_forw.Normalize();
					Vector3 _move = _forw * _delta.y + Camera.main.transform.right * _delta.x;
					Transform _trans = zFollowCamera.Instance.transform;
					// Subtracting makes the map follow the finger; for example, a delta of (0,100)
					// moves the rig 1 unit back along the flattened forward.
					Vector3 new_pos = _trans.position - _move * 0.01f;
					new_pos.x = Mathf.Clamp(new_pos.x, range_hori.x, range_hori.y);
					new_pos.z = Mathf.Clamp(new_pos.z, range_vert.x, range_vert.y);
					_trans.position = new_pos;
				}
			}
		}
	}

	private static bool s_bFirstTime = true;
}
