/*
 * Flies an item icon through a timed chain of stages: it jumps at the start point, waits, moves
 * into the factory, hides, comes out toward a roof point, waits, then flies to the box spot and
 * destroys itself. StartRun stores the points and starts the chain. NextStep advances mCurStep and
 * runs one-time stage effects such as texture loads, sounds and trail toggling. Update derives
 * worldPos, scale and alpha from elapsed time over the stage length, and it calls NextStep once a
 * stage completes. LateUpdate hands off to the base class LateUpdateProcess each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


// 作物移动到工厂过程的预制
public class plant_factory_pate : zPate{
	public Vector3 ptWorldStart;
	public Vector3 ptWorldFactoryIn;
	public Vector3 ptWorldFactoryOut;
	public Vector3 ptWorldBoxSpot;
	public Vector3 ptWorldRoof;

	public bool bGenBox = true;
	public float wholeDuration;
	private enum STEP{
		INVALID = -1,
		JUMP = 0,
		STAY_IN_FARM,
		TO_FACTORY,
		STAY_IN_FACTORY,
		TO_ROOF,
		STAY_ON_ROOF,
		TO_BOX,
	}
	private STEP mCurStep = STEP.INVALID;
	/// <summary>
	/// Indexed by (int)mCurStep, so the order must match STEP from JUMP = 0 to TO_BOX = 6. Each
	/// entry is multiplied by wholeDuration; with wholeDuration 2, TO_FACTORY lasts 1.2 seconds.
	/// </summary>
	private static float[] step_duration = new float[]{0.2f,0.2f,0.6f,0.4f, 0.3f,0.3f,0.2f};
	private RawImage mRawImage;
	private float elapsedTime;
	private TrailRenderer mTrailRenderer;
	private bool m_bEnd;
	private float origTrailWidth = 90f;
	private float TrailStartWidth = 10f;
	// Use this for initialization
	void Start () {
		Init();
		this.transform.Find("Fx_Trail").gameObject.SetActive(false);
	}

	public void StartRun(Vector3 ptWorldGen, Vector3 ptWorldFactoryIn, Vector3 ptWorldFactoryOut, Vector3 boxSpot, float wholeDuration, bool bGenBox) {
		this.ptWorldStart = ptWorldGen;
		this.ptWorldFactoryIn = ptWorldFactoryIn;
		this.ptWorldFactoryOut = ptWorldFactoryOut;
		this.ptWorldBoxSpot = boxSpot;
		this.wholeDuration = wholeDuration;
		this.bGenBox = bGenBox;

		// The roof point sits 0.75 units left of the factory exit.
		ptWorldRoof = ptWorldFactoryOut + Vector3.left* 0.75f;

		target = null;
		mRawImage = GetComponentInChildren<RawImage>();
		mTrailRenderer = transform.GetComponentInChildren<TrailRenderer>();
		if (mTrailRenderer != null) {
			foreach (var r in mRawImage.GetComponentsInChildren<Renderer>()) {
				r.sortingOrder = 0;
			}
			origTrailWidth =  mTrailRenderer.widthMultiplier;
			TrailStartWidth = 10;
			mTrailRenderer.widthMultiplier = TrailStartWidth;
		}

		if (bGenBox) {
			// 箱子只压一次缩
			transform.Find("Fx_Land").gameObject.SetActive(false);
			// Presetting TO_FACTORY makes the following NextStep land on STAY_IN_FACTORY. A run
			// that makes a box therefore skips the jump and the trip in, and plays only the
			// factory, roof and box stages.
			mCurStep = STEP.TO_FACTORY;
		}
		NextStep();
	}

	void NextStep() {
		elapsedTime = 0;
		// Advancing past TO_BOX ends the run: the object is destroyed and m_bEnd stops Update.
		if (mCurStep == STEP.TO_BOX) {
			zUtils.DestroyGameObject(this.gameObject);
			m_bEnd = true;
			return;
		}
		// The increment relies on consecutive enum values; the first call moves from INVALID (-1)
		// to JUMP.
		mCurStep ++;

		switch(mCurStep) {
			case STEP.JUMP:
				// show typical prod raw iamge.
				int farmid = zGameLogic.Instance().GetCurFarmID();
				if (farmid > 0) {
					// Farm ids are 1-based, so id 1 uses entry 0. An id of 0 or less skips both
					// the texture and the sound.
					zResourceManager.Instance.LoadSync( zConfig.path_factory_stuff_tanchu[farmid - 1], (Object o)=>{
						if (mRawImage != null) {
							mRawImage.texture = (o as Texture);
							mRawImage.SetNativeSize();
						}
					});
					zUIMan.Instance().UISound(3001);
				}
				break;
			case STEP.TO_FACTORY:
				// sound
				zUIMan.Instance().UISound(3002);
				break;
			case STEP.STAY_IN_FARM:
				this.transform.Find("Fx_Trail").gameObject.SetActive(true);
				mTrailRenderer.Clear();
				break;
			case STEP.STAY_IN_FACTORY:
				// Without a box, the item never waits in the factory. Setting TO_BOX and recursing
				// at once hits the end branch, so that run is JUMP, STAY_IN_FARM, TO_FACTORY, then
				// destruction.
				if (!bGenBox) {
					mCurStep = STEP.TO_BOX;
					NextStep();
				}else{
					// show proto raw image
					int farmid2 = zGameLogic.Instance().GetCurFarmID();
					if (farmid2 > 0) {
						zResourceManager.Instance.LoadSync( zConfig.path_factory_stuff_jiagongchang[farmid2 - 1], (Object o)=>{
							if (mRawImage != null) {
								mRawImage.texture = (o as Texture);
								mRawImage.SetNativeSize();
							}
						});
					}
					this.transform.Find("Fx_Trail").gameObject.SetActive(false);
				}
				break;
			case STEP.TO_ROOF:
				zUIMan.Instance().UISound(3001);

				this.transform.Find("Fx_Trail").gameObject.SetActive(true);
				mTrailRenderer.Clear();


				break;
			case STEP.STAY_ON_ROOF:
				break;
		}
	}

	// Update is called once per frame
	void LateUpdate () {
		LateUpdateProcess();
	}
	private Color _tempSetColor = Color.white;
	void Update () {
		if (mCurStep == STEP.INVALID) {
			return;
		}
		if (m_bEnd) {
			return;
		}

		float curDuration = step_duration[(int)mCurStep] * wholeDuration;

		float ratio = elapsedTime/curDuration;
		// bOver is taken before clamping, so the last frame of a stage is drawn at ratio 1 and the
		// next stage starts on the following frame.
		bool bOver = ratio >= 1f;
		ratio = Mathf.Min(1f, ratio);
		switch(mCurStep) {
			case STEP.JUMP:
				// The first 20% of the jump scales and fades in from 0. The position rises one
				// unit during the first half and falls back during the second. For example, at
				// ratio 0.1 the scale and alpha are 0.5 and the height is 0.2.
				if (ratio < 0.2f) {
					float fadeIn = ratio / 0.2f;
					mRawImage.transform.localScale = Vector3.one * fadeIn;
					_tempSetColor.a = fadeIn;
				}else{
					mRawImage.transform.localScale = Vector3.one;
					_tempSetColor.a = 1f;					
				}
				mRawImage.color = _tempSetColor;

				if (ratio < 0.5f) {
					worldPos = Vector3.Lerp (ptWorldStart, ptWorldStart + Vector3.up,ratio *2f);	
				}else {
					worldPos = Vector3.Lerp (ptWorldStart + Vector3.up, ptWorldStart,(ratio-0.5f)*2f);	
				}
				break;
			case STEP.STAY_IN_FARM:
				_tempSetColor.a = 1f;	
				mRawImage.color = _tempSetColor;

				worldPos = ptWorldStart;
				break;
			case STEP.TO_FACTORY:
				worldPos = Vector3.Lerp (ptWorldStart, ptWorldFactoryIn, ratio);

				_tempSetColor.a = 1f;
				mRawImage.color = _tempSetColor;

				// The icon shrinks to nothing as it reaches the factory entrance.
				mRawImage.transform.localScale = Vector3.one * (1f - ratio);

				break;
			case STEP.STAY_IN_FACTORY:
                // The icon waits invisible at the factory exit; TO_ROOF then scales it back up
                // from zero.
                _tempSetColor.a = 0f;
                mRawImage.color = _tempSetColor;
                worldPos = ptWorldFactoryOut;
				break;
			case STEP.TO_ROOF:
				mRawImage.transform.localScale = Vector3.one * (ratio);

				_tempSetColor.a = 1f;
				mRawImage.color = _tempSetColor;

				worldPos = Vector3.Lerp(ptWorldFactoryOut, ptWorldRoof, ratio);
				break;
			case STEP.STAY_ON_ROOF:
				_tempSetColor.a = 1f;
				mRawImage.color = _tempSetColor;

				worldPos = ptWorldRoof;
				break;
			case STEP.TO_BOX:
				mRawImage.transform.localScale = Vector3.one * (1f - ratio);

				_tempSetColor.a = 1f;
				mRawImage.color = _tempSetColor;

				worldPos = Vector3.Lerp(ptWorldRoof, ptWorldBoxSpot, ratio);
				break;

		}

		// Time is added after drawing, so each new stage's first frame is drawn at ratio 0.
		elapsedTime += Time.deltaTime;
		if (bOver) {
			NextStep();
		}
		//if it is a new player, and the camera is target point to the packbag, then make the camera to move with the pate
		if(!zUserData.Instance.IsGuideFinished()){
			if(zUIGuideMan.Instance.FollowTarget == "camera_follow_bag")
			{
				zFollowCamera.Instance.FastSetPos(worldPos);

			}
		}

	}
}
