/*
 * Creates and updates pate objects on its own canvas, set up in Awake. Persistent pates are keyed
 * by a caller-chosen unique name in mPateMap. The Set and Add methods create one only when the
 * name is absent, later calls update it, and RemovePate or CleanUp destroy it. One-shot effects
 * such as the reap-all drop, moving text and factory stuff images are never put in the map.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class zUIPateMan : MonoBehaviour
{
    /// <summary>
    /// One entry per unique name; Dictionary.Add throws on a duplicate key, so each creation path
    /// checks ContainsKey first.
    /// </summary>
    Dictionary<string, zPate> mPateMap = new Dictionary<string, zPate>();
    private Canvas mCanvas;

    /// <summary>
    /// Set in Awake; a later instance replaces an earlier one.
    /// </summary>
    public static zUIPateMan Instance = null;

    void Awake()
    {
        Instance = this;
        mCanvas = this.GetComponentInChildren<Canvas>();
    }

    public Camera GetCamera()
    {
        return mCanvas.worldCamera;
    }

    void Update()
    {
    }

	/// <summary>
	/// Drops the object 300 units over 1 s with an OutCirc ease, and from 0.5 s rotates
	/// RawImg_Picture to zero rotation over 0.3 s. Completion releases the asset and destroys the
	/// object. In parallel, after 0.5 s, an effect chosen by the current farm ID is loaded and
	/// removed 3 s later.
	/// </summary>
	public void PlayReapAllPateOnce()
	{
		string assetPath = "ui/prefabs/ui_reap_all_pate";
		zResourceManager.Instance.LoadSync(
			assetPath,
			delegate(UnityEngine.Object o)
			{
				var pate = Instantiate(o) as GameObject;
				pate.transform.SetParent(mCanvas.transform, false);
				RectTransform rc = pate.transform.Find("RawImg_Picture").GetComponent<RectTransform>();
				float dropDuration = 1;

				Quaternion q = Quaternion.Euler(new Vector3(0, 0, 0));

				Sequence s = DOTween.Sequence();
				s.Append(pate.transform.DOLocalMoveY(pate.transform.localPosition.y - 300, dropDuration).SetEase(Ease.OutCirc));
				s.Insert(0.5f * dropDuration, rc.DORotateQuaternion(q, 0.3f));
				s.onComplete = delegate()
				{
					zResourceManager.Instance.ReleaseResource(assetPath);
					zUtils.DestroyGameObject(pate);
				};
				

				zTimer.Instance.RunDelayTask(0.5f, delegate()
				{
					// Indexed by farm ID, so path_scene_reap_all_fx needs an entry for every farm
					// ID in use.
					string assetPathFx = zConfig.path_scene_reap_all_fx[zGameLogic.Instance().GetCurFarmID()];
					zResourceManager.Instance.LoadSync(
						assetPathFx,
						delegate (UnityEngine.Object assetFx)
						{
							var fxObj = Instantiate(assetFx) as GameObject;
							fxObj.transform.SetParent(mCanvas.transform, false);
							zTimer.Instance.RunDelayTask(3.0f, delegate
							{
								zResourceManager.Instance.ReleaseResource(assetPathFx);
								zUtils.DestroyGameObject(fxObj);
							});
						});
				});
			});
	}

    /// <summary>
    /// Each call spawns its own object, not kept in the map, and hands text, start, end and
    /// duration to text_move_pate.Run.
    /// </summary>
    public void PlayMoveString(string s, Vector3 worldPosStart, Vector3 worldPosEnd, float duration)
    {
        string assetPath = "ui/prefabs/text_move_pate";
        zResourceManager.Instance.LoadSync(
            assetPath,
            delegate(UnityEngine.Object asset)
            {
                GameObject ui = Instantiate(asset) as GameObject;
                ui.transform.SetParent(mCanvas.transform, false);

                text_move_pate uiCtrl = ui.AddComponent<text_move_pate>();
                uiCtrl.Run(s, worldPosStart, worldPosEnd, duration, true);
            });
    }


    void _SetCircleProgressInner(zPate pate, float ratio)
    {
        Transform trans = pate.transform.Find("img_progress");
        Image img = trans.gameObject.GetComponent<Image>();
        // Only the upper bound is clamped here, so a ratio of 1.3 becomes 1.
        img.fillAmount = UnityEngine.Mathf.Min(1.0f, ratio); // strange bug: ratio greater than 1 might crash whole game
    }

    /// <summary>
    /// The first call for a name creates the pate from common_circle_progress and records target
    /// and offset. Later calls only update the fill, so a new target or offset is ignored.
    /// </summary>
    public void SetCircleProgress(string pateUniqueName, Transform target, Vector3 offset, float ratio)
    {
        if (mPateMap.ContainsKey(pateUniqueName))
        {
            zPate pate = mPateMap[pateUniqueName];
            _SetCircleProgressInner(pate, ratio);
        }
        else
        {
            zResourceManager.Instance.LoadSync(
                "ui/prefabs/common_circle_progress",
                delegate(UnityEngine.Object o)
                {
                    GameObject go = Instantiate(o) as GameObject;
                    go.transform.SetParent(mCanvas.transform, false);
                    zPate pate = go.AddComponent<zPate>();
                    pate.target = target;
                    pate.offset3D = offset;
                    go.name = pateUniqueName;
                    mPateMap.Add(pateUniqueName, pate);

                    _SetCircleProgressInner(pate, ratio);
                });
        }
    }

    /// <summary>
    /// Releases the prefab resource once per removed entry; a name not in the map releases nothing.
    /// </summary>
    public void RemoveCircleProgress(string pateUniqueName)
    {
        if (mPateMap.ContainsKey(pateUniqueName))
        {
            RemovePate(pateUniqueName);
            zResourceManager.Instance.ReleaseResource("ui/prefabs/common_circle_progress");
        }
    }

    /// <summary>
    /// Restarts the three animations from time 0 and re-enables the root and img_cover animators
    /// that AddFactoryCircleProgress disabled. An unknown name does nothing.
    /// </summary>
    public void PlayFactoryCircleProgressReset(string pateUniqueName)
    {
        if (mPateMap.ContainsKey(pateUniqueName))
        {
            zPate pate = mPateMap[pateUniqueName];

            Animator anim = pate.transform.GetComponent<Animator>();
            anim.enabled = true;
            anim.Play("factory_circle_overall", 0, 0.0f);

            anim = pate.transform.Find("img_progress").GetComponent<Animator>();
            anim.Play("factory_circle_fast_count", 0, 0.0f);

            anim = pate.transform.Find("img_cover").GetComponent<Animator>();
            anim.enabled = true;
            anim.Play("factory_circle_shine", 0, 0.0f);
        }
    }

    /// <summary>
    /// Creates the pate once per name and leaves an existing one untouched; the root and img_cover
    /// animators start disabled, so they stay idle until PlayFactoryCircleProgressReset.
    /// </summary>
    public void AddFactoryCircleProgress(string pateUniqueName, Transform target, Vector3 offset)
    {
        if (!mPateMap.ContainsKey(pateUniqueName))
        {
            zResourceManager.Instance.LoadSync(
                "ui/prefabs/factory_circle_progress",
                delegate(UnityEngine.Object o)
                {
                    GameObject go = Instantiate(o) as GameObject;
                    go.transform.SetParent(mCanvas.transform, false);
                    zPate pate = go.AddComponent<zPate>();
                    pate.target = target;
                    pate.offset3D = offset;
                    go.name = pateUniqueName;
                    mPateMap.Add(pateUniqueName, pate);

                    {
                        Animator anim = pate.transform.GetComponent<Animator>();
                        anim.enabled = false;
                    }

                    {
                        Animator anim = pate.transform.Find("img_cover").GetComponent<Animator>();
                        anim.enabled = false;
                    }
                });
        }
    }

    public void RemoveFactoryCircleProgress(string pateUniqueName)
    {
        if (mPateMap.ContainsKey(pateUniqueName))
        {
            RemovePate(pateUniqueName);
            zResourceManager.Instance.ReleaseResource("ui/prefabs/factory_circle_progress");
        }
    }
    /// <summary>
    /// Reparents to the canvas on every call, then sets target, offset and text. It serves both
    /// first setup and updates, and needs a zPate already on pateObj.
    /// </summary>
    private void SetUpTransportStringPateInner(GameObject pateObj, Transform target, Vector3 offset, string str)
    {
        pateObj.transform.SetParent(mCanvas.transform, false);
        zPate pate = pateObj.GetComponent<zPate>();
        pate.target = target;
        pate.offset3D = offset;

        Transform trans = pateObj.transform.Find("Txt_String");
        Text txt = trans.GetComponent<Text>();
        txt.text = str;

    }

    /// <summary>
    /// Unlike SetCircleProgress, an existing pate is fully reconfigured here: the new target,
    /// offset and text all take effect.
    /// </summary>
    public void SetTransporterStringPate(string pateUniqueName, Transform target, Vector3 offset,  string str)
    {
        if (mPateMap.ContainsKey(pateUniqueName))
        {
            SetUpTransportStringPateInner(mPateMap[pateUniqueName].gameObject, target, offset, str);
        }
        else
        {
            string assetPath = "ui/prefabs/transport_prgs_pate";
            zResourceManager.Instance.LoadSync(
                assetPath,
                delegate(UnityEngine.Object o)
                {
                    GameObject go = Instantiate(o) as GameObject;
                    // zPate is added before the shared setup, which fetches it with GetComponent.
                    zPate pate = go.AddComponent<zPate>();
                    go.name = pateUniqueName;
                    mPateMap.Add(pateUniqueName, pate);

                    SetUpTransportStringPateInner(go, target, offset, str);
                });
        }
    }

    /// <summary>
    /// Sets target to null and stores posAlign as offset3D, so this pate is given a fixed vector
    /// instead of a transform.
    /// </summary>
    private void SetUpTransCDStringPateInner(GameObject pateObj, Vector3 posAlign, string str)
    {
        pateObj.transform.SetParent(mCanvas.transform, false);
        zPate pate = pateObj.GetComponent<zPate>();
        pate.target = null;
        pate.offset3D = posAlign;

        Transform trans = pateObj.transform.Find("Txt_String");
        Text txt = trans.GetComponent<Text>();
        txt.text = str;
    }

    public void SetTransCDStringPate(string pateUniqueName, Vector3 posAlign, string str)
    {
        if (mPateMap.ContainsKey(pateUniqueName))
        {
            SetUpTransCDStringPateInner(mPateMap[pateUniqueName].gameObject, posAlign, str);
        }
        else
        {
            string assetPath = "ui/prefabs/transport_cd_prgs_pate";
            zResourceManager.Instance.LoadSync(
                assetPath,
                delegate(UnityEngine.Object o)
                {
                    GameObject go = Instantiate(o) as GameObject;
                    zPate pate = go.AddComponent<zPate>();
                    go.name = pateUniqueName;
                    mPateMap.Add(pateUniqueName, pate);

                    SetUpTransCDStringPateInner(go, posAlign, str);
                });
        }
    }

    /// <summary>
    /// Destroys and forgets the pate but releases no resource; RemoveCircleProgress and
    /// RemoveFactoryCircleProgress release theirs after calling this.
    /// </summary>
    public void RemovePate(string pateUniqueName)
    {
        if (mPateMap.ContainsKey(pateUniqueName))
        {
            zUtils.DestroyGameObject(mPateMap[pateUniqueName].gameObject);
            mPateMap.Remove(pateUniqueName);
        }
    }

    /// <summary>
    /// Destroys each tracked pate whose object still exists, then clears the map after the loop,
    /// since removing keys inside the foreach would throw. No resources are released here.
    /// </summary>
    public void CleanUp()
    {
        foreach (var pateName in mPateMap.Keys)
        {
            if (mPateMap[pateName] != null)
            {
                zUtils.DestroyGameObject(mPateMap[pateName].gameObject);
            }
        }
        mPateMap.Clear();
    }

    /// <summary>
    /// Shared by both factory stuff methods, which differ only in object name and the last flag
    /// passed to StartRun.
    /// </summary>
    private static string assetPath_factory_pate = "ui/prefabs/ui_plant_factory_pate";

    public void AddFactoryGenBoxStuffImage(Vector3 ptWorldGen, Vector3 ptWorldFactoryIn,
        Vector3 ptWorldFactoryOut, Vector3 boxSpot, float wholeDuration)
    {
        zResourceManager.Instance.LoadSync(
            assetPath_factory_pate,
            delegate(UnityEngine.Object o)
            {
                GameObject go = Instantiate(o) as GameObject;
                go.transform.SetParent(mCanvas.transform, false);
                go.name = "GenBoxStuff";

                var factoryPate = go.AddComponent<plant_factory_pate>();
                factoryPate.StartRun(ptWorldGen, ptWorldFactoryIn, ptWorldFactoryOut, boxSpot, wholeDuration, true);
            });
    }


    public void AddFactoryGenBagStuffImage(Vector3 ptWorldGen, Vector3 ptWorldFactoryIn,
        Vector3 ptWorldFactoryOut, Vector3 boxSpot, float wholeDuration)
    {
        zResourceManager.Instance.LoadSync(
            assetPath_factory_pate,
            delegate(UnityEngine.Object o)
            {
                GameObject go = Instantiate(o) as GameObject;
                go.transform.SetParent(mCanvas.transform, false);
                go.name = "FactoryStuff";
                var factoryPate = go.AddComponent<plant_factory_pate>();
                factoryPate.StartRun(ptWorldGen, ptWorldFactoryIn, ptWorldFactoryOut, boxSpot, wholeDuration, false);
            });
    }

    void OnDestroy()
    {
    }
}
