/*
 * Holds scene data and runtime objects for one transporter vehicle, and moves it along a two-leg
 * path: stop point, then turning point, then entrance. UpdateWithUserData loads and places the
 * prefab through a LoadSync callback and marks it activated. After that, Tick positions the
 * vehicle every call from the transporter state and cooldown timestamps in zUserData. Tick also
 * refreshes the load-count and cooldown pates at most every 0.1 s. CleanUp kills tween sequences
 * and destroys the instantiated vehicle.
 */
using UnityEngine;
using System;
using DG.Tweening;

[Serializable]
public class zTransporterData
{
	/// <summary>
	/// Sub-phases of the CD state as computed by GetCDPhase; PHASE_UNSET is only an initial value.
	/// </summary>
	public enum TRANSPORTER_CD_PHASE
	{
		PHASE_UNSET = -1,
		PHASE_DISAPPEAR,
		PHASE_LEAVING,
		PHASE_RETURN
	}
	TRANSPORTER_CD_PHASE mCurCDPhase = TRANSPORTER_CD_PHASE.PHASE_UNSET;

	public Vector3 entrancePosInScene;
	public Vector3 stopPosInScene;
	/// <summary>
	/// The vehicle covers stop↔turning in the first l_short_way_ratio of a leave (or the last part
	/// of a return), and turning↔entrance in the rest.
	/// </summary>
	public Vector3 posTurning;			//short way to turn

	/// <summary>
	/// Unit directions from the turning point. They stay zero until the prefab load callback
	/// computes them.
	/// </summary>
	Vector3 dir_ToStop;
	Vector3 dir_ToEntrance;

	bool m_IsActivated = false;
	GameObject mRealTransporterPrefab;
    GameObject mAttachedFx_Coin;
    GameObject mAttachedFx_Diamond;
    AudioSource mStartEngineSound;
	int mFarmId = -1;
	int ID = -1;

    Sequence mCurrentSeq;
    Sequence mShiningSeq;

	/// <summary>
	/// Share of leave/return progress spent on the stop↔turning leg; here 20%.
	/// </summary>
	const float l_short_way_ratio = 0.20f;

    /// <summary>
    /// Accumulates frame time so that Tick refreshes pates only every 0.1 s.
    /// </summary>
    float timeDelay = 0.0f;

    public int GetID()
    {
        return ID;
    }
    public void UpdateSFXVolume()
    {
        if (mStartEngineSound != null)
        {
            // Does nothing until the load callback has added the AudioSource.
            mStartEngineSound.volume = zUserData.Instance.setting_sfx;
        }
    }
    public void PlayGainFx(bool bCoin)
    {
        if (bCoin)
        {
            if (mAttachedFx_Coin != null)
            {
                // Turning the effect off then on restarts it even if it is already active.
                mAttachedFx_Coin.SetActive(false);
                mAttachedFx_Coin.SetActive(true);
            }
        }
        else
        {
            if (mAttachedFx_Diamond != null)
            {
                mAttachedFx_Diamond.SetActive(false);
                mAttachedFx_Diamond.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Pulses _Illum from its current value to 3, then to 1, over 0.2 s on every renderer material
    /// that has the property. This happens only in CAN_LOAD or CD. The sequences are given the id
    /// "scene".
    /// </summary>
    public void OnTransporterStateChanged()
    {
        var _transState = zUserData.Instance.GetTransporterState(mFarmId, ID);
        if(_transState == zUserData.TRANSPORTOR.TRANSPORTER_STATE.CAN_LOAD ||
           _transState == zUserData.TRANSPORTOR.TRANSPORTER_STATE.CD)
        {
            if( mRealTransporterPrefab != null)
            {
                Renderer[] renderers = mRealTransporterPrefab.GetComponentsInChildren<Renderer>();
                foreach( Renderer r in renderers)
                {
                    if( r.material.HasProperty("_Illum") )
                    {
                        Sequence seq = DOTween.Sequence();
                        seq.SetId("scene");
                        seq.Append(r.material.DOFloat(3f, "_Illum", 0.1f).SetEase(Ease.Linear));
                        seq.Append(r.material.DOFloat(1f, "_Illum", 0.1f).SetEase(Ease.Linear));
                        seq.onComplete += () =>
                        {
                        };
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used as the max radians per call in RotateTowards, which gives one full turn per second.
    /// </summary>
    float TurnSpeedDelta()
	{
		return Mathf.PI * 2 * Time.deltaTime;
	}
	public void UpdateWithUserData(int farmId, int index, Transform parent)
	{
		// mFarmId is taken from the current farm, not from the farmId argument.
		mFarmId = zGameLogic.Instance().GetCurFarmID();
		ID = index;
		if(parent)
		{
			// The prefab is requested only while none exists. m_IsActivated becomes true only
			// inside the callback once setup is complete.
			if(mRealTransporterPrefab == null)
			{
				zResourceManager.Instance.LoadSync( zUserData.Instance.GetTransporterPath(index),
                   (o) =>
					    {
						    GameObject _prefab = GameObject.Instantiate(o) as GameObject;
						    _prefab.transform.SetParent( parent, false );
						    // The vehicle starts at the entrance, facing the turning point.
						    _prefab.transform.position = entrancePosInScene;
						    _prefab.transform.forward = (posTurning - entrancePosInScene).normalized;
						    mRealTransporterPrefab = _prefab;

                            GameObject _coinFx = Resources.Load(zConfig.path_fx_transport_coin ) as GameObject;
                            mAttachedFx_Coin = GameObject.Instantiate(_coinFx, mRealTransporterPrefab.transform, false);
                            mAttachedFx_Coin.SetActive(false);
                            GameObject _diamondFx = Resources.Load(zConfig.path_fx_transport_diamond) as GameObject;
                            mAttachedFx_Diamond = GameObject.Instantiate(_diamondFx, mRealTransporterPrefab.transform, false);
                            mAttachedFx_Diamond.SetActive(false);

                            mStartEngineSound = mRealTransporterPrefab.AddComponent<AudioSource>();
						    zSoundManager.Am.Prepare3DSFX( mStartEngineSound, 2012, false );
						
						    // Computed after the positions are known.
						    // UpdateTransporterPrefabWithUserData relies on these for all facing
						    // changes.
						    dir_ToEntrance = (entrancePosInScene - posTurning).normalized;
						    dir_ToStop = (stopPosInScene - posTurning).normalized;
						
						    m_IsActivated = true;
					    });
			}
		}
		else
		{
			// A null parent deactivates the transporter and destroys its scene object.
			m_IsActivated = false;
			CleanUp();
		}
	}

	/// <summary>
	/// Splits the cooldown into LEAVING, DISAPPEAR and RETURN, with a 0–1 ratio for each phase.
	/// Example: cdTime 60, move duration 5, nextReadyTime 100, so leaving_time is 40. At now=42 the
	/// result is LEAVING with ratio 0.4. At now=70 it is DISAPPEAR with ratio (70-40-5)/50 = 0.5.
	/// At now=97 it is RETURN with ratio 1-3/5 = 0.4. Times before 40 give LEAVING 0, and times
	/// after 100 give RETURN 1.
	/// </summary>
	public TRANSPORTER_CD_PHASE GetCDPhase(double nextReadyTime, float cdTime, out float ratio)
	{
		var nowTime = zTimeUtil.GetNowUtcTime();
		double leaving_time = nextReadyTime - cdTime;

		if( nowTime < leaving_time )
		{
			ratio = 0f;
			return TRANSPORTER_CD_PHASE.PHASE_LEAVING;
		}
		else if(nowTime > nextReadyTime)
		{
			ratio = 1f;
			return TRANSPORTER_CD_PHASE.PHASE_RETURN;
		}

        // The leaving window is tested first, so if cdTime is at most twice the move duration the
        // overlap resolves to LEAVING.
        if (nowTime - leaving_time <= zConfig.fix_transport_move_duration)
		{
            ratio = (float)(nowTime - leaving_time) / zConfig.fix_transport_move_duration;
			return TRANSPORTER_CD_PHASE.PHASE_LEAVING;
		}
		else if (nextReadyTime - nowTime <= zConfig.fix_transport_move_duration)
		{
            ratio = 1.0f - (float)(nextReadyTime - nowTime) / zConfig.fix_transport_move_duration;
			return TRANSPORTER_CD_PHASE.PHASE_RETURN;
		}
		else
		{
            ratio = (float)(nowTime - leaving_time - zConfig.fix_transport_move_duration) / (cdTime - zConfig.fix_transport_move_duration - zConfig.fix_transport_move_duration);
			return TRANSPORTER_CD_PHASE.PHASE_DISAPPEAR;
		}
	}
	/// <summary>
	/// Places the vehicle every call from the stored state; nothing happens before the prefab
	/// exists.
	/// </summary>
	void UpdateTransporterPrefabWithUserData()
	{
		if(mRealTransporterPrefab == null)
			return;

        int curFarmID = zGameLogic.Instance().GetCurFarmID();
        var _transState = zUserData.Instance.GetTransporterState( curFarmID, ID );

        switch (_transState)
		{
		case zUserData.TRANSPORTOR.TRANSPORTER_STATE.CAN_LOAD:
            // While loading, the vehicle sits at the stop point and turns gradually to face the
            // turning point (-dir_ToStop), ready to leave.
            mRealTransporterPrefab.transform.position = stopPosInScene;

            mRealTransporterPrefab.transform.forward = Vector3.RotateTowards(mRealTransporterPrefab.transform.forward, -dir_ToStop, TurnSpeedDelta(), 0.0f);
			break;

		case zUserData.TRANSPORTOR.TRANSPORTER_STATE.FETCHING_BOX:
            mRealTransporterPrefab.transform.position = stopPosInScene;
			
			mRealTransporterPrefab.transform.forward = Vector3.RotateTowards(mRealTransporterPrefab.transform.forward, -dir_ToStop, TurnSpeedDelta(), 0.0f);
			
			break;

		case zUserData.TRANSPORTOR.TRANSPORTER_STATE.PUT_BOX_IN_TRUCK:
			mRealTransporterPrefab.transform.position = stopPosInScene;
			// Here the facing is snapped rather than rotated.
			mRealTransporterPrefab.transform.forward = -dir_ToStop;
			break;

		case zUserData.TRANSPORTOR.TRANSPORTER_STATE.CD:
			{
				double beg = 0, end = 0;
				zUserData.Instance.GetTransporterCDBeginEndTime( curFarmID, ID, out beg, out end );
				// The stored CD span gives both the total cooldown and the ready time passed to
				// GetCDPhase.
				float fTotalCD = (float)(end - beg);

				float ratio;
				TRANSPORTER_CD_PHASE cdPhase = GetCDPhase( end, fTotalCD, out ratio );

				if(cdPhase == TRANSPORTER_CD_PHASE.PHASE_LEAVING)
				{
					// The engine sound plays once on entering LEAVING. Because mLastUpdateCDPhase
					// starts UNSET, the first LEAVING update also plays it.
					if(cdPhase != mLastUpdateCDPhase)
					{
						//play sound
						mStartEngineSound.Play();
					}
					
					// Example: ratio 0.1 is 0.5 of the way from stop to turning. Ratio 0.6 is
					// (0.6-0.2)/0.8 = 0.5 of the way from turning to entrance.
					if(ratio < l_short_way_ratio)
					{
						mRealTransporterPrefab.transform.position = Vector3.Lerp(stopPosInScene, posTurning, ratio / l_short_way_ratio);

						mRealTransporterPrefab.transform.forward = -dir_ToStop;
					}
					else
					{
						mRealTransporterPrefab.transform.position = Vector3.Lerp(posTurning, entrancePosInScene, (ratio - l_short_way_ratio) / (1.0f - l_short_way_ratio) );

						mRealTransporterPrefab.transform.forward = Vector3.RotateTowards(mRealTransporterPrefab.transform.forward, dir_ToEntrance, TurnSpeedDelta(), 0.0f);
					}
				}
				else if(cdPhase == TRANSPORTER_CD_PHASE.PHASE_RETURN)
				{
					// Return mirrors leaving: the first 80% runs entrance→turning and the last 20%
					// runs turning→stop. Ratio 0.9 is half of the final leg.
					if(ratio < (1.0f - l_short_way_ratio))
					{
						mRealTransporterPrefab.transform.position = Vector3.Lerp(entrancePosInScene, posTurning, ratio / (1.0f - l_short_way_ratio));

						mRealTransporterPrefab.transform.forward = -dir_ToEntrance;

					}
					else
					{
						mRealTransporterPrefab.transform.position = Vector3.Lerp(posTurning, stopPosInScene, (ratio - (1.0f - l_short_way_ratio)) / l_short_way_ratio);

						mRealTransporterPrefab.transform.forward = Vector3.RotateTowards(mRealTransporterPrefab.transform.forward, dir_ToStop, TurnSpeedDelta(), 0.0f);
					}
				}
				else
				{
					// During DISAPPEAR the vehicle is parked at the entrance.
					mRealTransporterPrefab.transform.position = entrancePosInScene;
				}

				mLastUpdateCDPhase = cdPhase;
			}
			break;
		}

		mLastUpdateState = _transState;
	}

	zUserData.TRANSPORTOR.TRANSPORTER_STATE mLastUpdateState = zUserData.TRANSPORTOR.TRANSPORTER_STATE.INVALID;
	TRANSPORTER_CD_PHASE mLastUpdateCDPhase = TRANSPORTER_CD_PHASE.PHASE_UNSET;
    public void Tick()
	{
        UpdateTransporterPrefabWithUserData();

        timeDelay += Time.deltaTime;
        // Pate refresh is throttled to about every 0.1 s of accumulated frame time; timeDelay is
        // reset after each refresh.
        if(timeDelay >= 0.1)
        {   // update display pates
            int _farmId = zGameLogic.Instance().GetCurFarmID();
		    var _transState = zUserData.Instance.GetTransporterState( _farmId, ID );

            // Pate names include ID, so each transporter has its own pates. They are removed when
            // the state no longer applies.
            string _prg_load_pate_name = "Transporter_LoadCap_Progress_" + ID;
            if ( mRealTransporterPrefab != null
                 && (_transState == zUserData.TRANSPORTOR.TRANSPORTER_STATE.CAN_LOAD || _transState == zUserData.TRANSPORTOR.TRANSPORTER_STATE.FETCHING_BOX || _transState == zUserData.TRANSPORTOR.TRANSPORTER_STATE.PUT_BOX_IN_TRUCK))
            {
                int _transCap = zUserData.Instance.GetTransporterCap(zGameLogic.Instance().GetCurFarmID(), ID);
                int _loadedCap = zUserData.Instance.GetTransporterLoadedCount(zGameLogic.Instance().GetCurFarmID(), ID);

                // Shows loaded/capacity, such as "3/10", one unit above the vehicle.
                zUIPateMan.Instance.SetTransporterStringPate(_prg_load_pate_name, mRealTransporterPrefab.transform, Vector3.up * 1.0f, string.Format("{0}/{1}", _loadedCap, _transCap));
            }
            else
            {
                zUIPateMan.Instance.RemovePate(_prg_load_pate_name);
            }


            string _cd_pate_name = "Transporter_CD_Progress_" + ID;
		    if( mRealTransporterPrefab != null && _transState == zUserData.TRANSPORTOR.TRANSPORTER_STATE.CD )
		    {
			    double _next_ready_time = zUserData.Instance.GetTransporterNextReadyTime(zGameLogic.Instance().GetCurFarmID(), ID);
			    double curTime = zTimeUtil.GetNowUtcTime();
			    // The countdown to the next ready time is anchored at the stop point, not at the
			    // moving vehicle.
			    string timeStr = zUtils.FormatTime( _next_ready_time - curTime );
                
                zUIPateMan.Instance.SetTransCDStringPate(_cd_pate_name, stopPosInScene, timeStr);
			}
			else
			{
                zUIPateMan.Instance.RemovePate(_cd_pate_name);
			}

            timeDelay = 0.0f;
        }
	}
	
	public bool IsActivated()
	{
		return m_IsActivated;
	}

	public GameObject GetObjInScene()
	{
		return mRealTransporterPrefab;
	}

	/// <summary>
	/// Each release step checks for null first, so a repeated call only clears the flag again.
	/// </summary>
	public void CleanUp()
	{
		m_IsActivated = false;
        if(mCurrentSeq != null)
        {
            mCurrentSeq.Kill();
            mCurrentSeq = null;
        }

        if (mShiningSeq != null)
		{
            mShiningSeq.Kill();
            mShiningSeq = null;
		}

        if (null != mRealTransporterPrefab)
        {
            zUtils.DestroyGameObject(mRealTransporterPrefab);
            mRealTransporterPrefab = null;
        }
    }
}
