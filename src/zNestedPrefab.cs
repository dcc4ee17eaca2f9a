/*
 * Instantiates the loadResource prefab as a child of this object in Awake, optionally zeroes its
 * local position, and returns that instance from GetInstanced.
 */
using UnityEngine;

public class zNestedPrefab : MonoBehaviour
{
    public GameObject loadResource;
    public bool bNeedSetZeroPosition;

    GameObject mLoadedInstancedObj;
    private void Awake()
    {
        GameObject go = GameObject.Instantiate(loadResource, transform, false);
        if (bNeedSetZeroPosition)
        {
            go.transform.localPosition = Vector3.zero;
        }
        mLoadedInstancedObj = go;
    }
    public GameObject GetInstanced()
    {
        return mLoadedInstancedObj;
    }
}
