/*
 * Owns an empty root GameObject, created on the first SetModel, under which ReaperModelLoader
 * builds body, blade and wheel models. CleanUp releases the loaded models and destroys the root,
 * so the next SetModel creates a fresh one.
 */
using UnityEngine;

public class zModelViewModel
{
	public GameObject mModelPrefab;

	private zReaperBase.ReaperModelLoader mReaperModelLoader = new zReaperBase.ReaperModelLoader();

	public zModelViewModel()
	{
		mReaperModelLoader = new zReaperBase.ReaperModelLoader();
	}

	public void SetModel(string pathBody, string pathBlade, string pathWheel, System.Action cb)
	{
		if (mModelPrefab == null)
		{
			mModelPrefab = new GameObject("ModelViewModel");
		}
		mReaperModelLoader.SetModelInner(pathBody, pathBlade, pathWheel, mModelPrefab.transform, cb);
	}

	public GameObject GetModelRoot()
	{
		return mModelPrefab;
	}

	public void CleanUp()
	{
		mReaperModelLoader.ReleaseModels();
		zUtils.DestroyGameObject(mModelPrefab);
		mModelPrefab = null;
	}
}
