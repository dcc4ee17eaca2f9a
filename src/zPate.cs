/*
 * Pins a UI element over a world position. Each LateUpdate takes the target's position, or
 * worldPos when target is null, adds offset3D, projects it to viewport space through the main
 * camera, then maps it back into world space through the pate camera. Objects whose name starts
 * with Transporter_CD_Progress_ also get an effect that shows while the transport cooldown
 * speed-up buff scale is above 1.
 */
using UnityEngine;

public class zPate : MonoBehaviour {
	public Transform target;
	public Vector3 worldPos;
	public Vector3 offset3D = Vector3.zero;

	private RectTransform m_RC;

	private Camera uiCamera;

	private GameObject fxSpeedUp;

	protected virtual void Init () {
		m_RC = GetComponent<RectTransform>();
		Transform GUI_cam = zUIPateMan.Instance.transform.Find("Camera");
		uiCamera = GUI_cam.gameObject.GetComponent<Camera>();

		if(fxSpeedUp == null && gameObject.name.StartsWith("Transporter_CD_Progress_")) {
			zResourceManager.Instance.LoadSync(zConfig.path_fx_yunshu_daojishi, o => {
				// The effect sits at anchored offset (64, 30, -70) and starts hidden until
				// LateUpdate checks the buff.
				fxSpeedUp = Instantiate(o, transform, false) as GameObject;
				((RectTransform)fxSpeedUp.transform).anchoredPosition3D = new Vector3(64, 30, -70);
				fxSpeedUp.SetActive(false);
			});
		}
	}

	void Start () {
		Init();
	}

	public virtual void LateUpdateProcess () {
		Vector3 pos3d = (target != null ? target.position : worldPos) + offset3D;
		// Viewport coordinates carry across cameras: a point at the main camera's view centre,
		// (0.5, 0.5), lands at the centre of the UI camera's view.
		Vector3 viewPortPos = Camera.main.WorldToViewportPoint(pos3d);
		Vector3 uiPos = uiCamera.ViewportToWorldPoint(viewPortPos);

		m_RC.position = uiPos;
		var p = m_RC.anchoredPosition3D;
		// Only z is flattened, which keeps the element on the canvas plane whatever depth the
		// mapped point had.
		p.z = 0f;
		m_RC.anchoredPosition3D = p;

		if(fxSpeedUp != null) {
			int buffValue = zUserData.Instance.GetBuff(zUserData.BUFF_TYPE.ALL_TRANSPORTS_CD_SPEEDUP).GetBuffScale();
			fxSpeedUp.SetActive(buffValue > 1);
		}
	}

	void LateUpdate () {
		LateUpdateProcess();
	}
}
