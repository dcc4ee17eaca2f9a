/*
 * Shows a 3D model inside a RawImage. Each instance clones the UIModel_Base rig under a shared
 * ModelViewRoot that is loaded on first use. It points the clone's camera at a temporary render
 * texture sized to the image. SetModel may run before or after that setup, and whichever comes
 * second parents the model under the clone. Destroy or quit unparents the model, destroys the
 * clone and releases the texture.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class zModelView : MonoBehaviour
{
	private static GameObject s_ModelViewRoot = null;
	private static string s_ModelViewPath = "ui/prefabs/ModelViewRoot";

	private RenderTexture mRT;
	private GameObject mModelViewObj;
	private GameObject mDisplayModel;

	static void ArrangeModelViewRoot()
	{
		if (null == s_ModelViewRoot)
		{
			return;
		}

		for (int i = 0; i < s_ModelViewRoot.transform.childCount; ++i)
		{
			// Each child i sits at y = -10·i, so the third child (i = 2) goes to -20. The template
			// counts as a child too.
			s_ModelViewRoot.transform.GetChild(i).localPosition = Vector3.up * (-10.0f * i);
		}
	}

	private void RegisterModelView()
	{
		var ri = GetComponent<RawImage>();
		
		// Size is truncated from the image rect with a 16-bit depth buffer; a 200.7 by 150 rect
		// gives a 200 by 150 texture.
		mRT = RenderTexture.GetTemporary((int)ri.rectTransform.rect.width,
			(int)ri.rectTransform.rect.height, 16, RenderTextureFormat.ARGB32);

		ri.texture = mRT;


		GameObject root_obj = s_ModelViewRoot.transform.Find("UIModel_Base").gameObject;
		// The clone is placed beside the template under the same parent, so the shared root holds
		// every clone.
		GameObject newModelViewObj = Object.Instantiate(root_obj, root_obj.transform.parent, false);
		newModelViewObj.SetActive(true);

		var cam = newModelViewObj.transform.Find("LookAt/Camera").GetComponent<Camera>();
		cam.targetTexture = mRT;
		mRT.filterMode = FilterMode.Bilinear;
		cam.clearFlags = CameraClearFlags.SolidColor;

		mModelViewObj = newModelViewObj;
		ArrangeModelViewRoot();

		// A model passed to SetModel before registration is attached now.
		if ( mDisplayModel != null ) {
			mDisplayModel.transform.SetParent(mModelViewObj.transform, false);
		}
	}

	private void UnRegisterModelView()
	{
		if (mDisplayModel) {
			// The model is unparented first, so destroying the rig does not destroy the model with
			// it.
			mDisplayModel.transform.SetParent(null);
		}

		// The texture is released only while a clone exists, which makes a second call, such as
		// quit followed by destroy, do nothing.
		if (mModelViewObj != null)
		{
			zUtils.DestroyGameObject(mModelViewObj);
			RenderTexture.ReleaseTemporary(mRT);
			mModelViewObj = null;
			mDisplayModel = null;
			ArrangeModelViewRoot();
		}
	}

	void Start()
	{
		if (null == s_ModelViewRoot)
		{
			zResourceManager.Instance.LoadSync(s_ModelViewPath, o =>
			{
				s_ModelViewRoot = Instantiate(o) as GameObject;
				RegisterModelView();
			});
		}
		else
		{
			RegisterModelView();
		}

	}

	void OnApplicationQuit()
	{
		UnRegisterModelView();
	}

	void OnDestroy()
	{
		UnRegisterModelView();
	}

	public void SetModel(GameObject modelObj)
	{
		// A different model that is already shown is detached with a warning, not destroyed.
		if ( mDisplayModel != null && !mDisplayModel.Equals(modelObj) ) {
			mDisplayModel.transform.SetParent(null, false);
			Debug.LogWarning("model not empty");
		}

		mDisplayModel = modelObj;
		// Before registration the model is only remembered, and RegisterModelView parents it
		// later.
		if (mModelViewObj != null)
		{
			mDisplayModel.transform.SetParent(mModelViewObj.transform, false);
		}
		mDisplayModel.transform.localPosition = Vector3.zero;
	}

	void Update()
	{
	}
}
