/*
 * Forwards pointer down, up, enter and exit events to four public delegate fields, skipping any
 * that are null. Because the fields are public, callers can replace a handler with = or chain
 * several with +=. Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;
public class touchHandler : MonoBehaviour,IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
	public delegate void PointHandler(PointerEventData data);

	/// <summary>
	/// Each field receives the unchanged event data of its matching handler.
	/// </summary>
	public  PointHandler PointDown;
	public  PointHandler PointUp;
	public  PointHandler  PointEnter;
	public  PointHandler  PointExit;


	public  void OnPointerDown(PointerEventData eventData)
	{
		if(PointDown!=null)
			PointDown(eventData);
    }
	//PointerEnter 
	public  void OnPointerEnter(PointerEventData eventData)
	{
		if(PointEnter!=null)
			PointEnter(eventData);
    }


	public  void OnPointerExit(PointerEventData eventData)
	{
		if(PointExit!=null)
			PointExit(eventData);

    }

	//PointerUp 
	public  void OnPointerUp(PointerEventData eventData)
	{
		if(PointUp!=null)
			PointUp(eventData);

	}
	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
