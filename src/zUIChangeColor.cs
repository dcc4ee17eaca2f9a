using UnityEngine;
using UnityEngine.UI;

public class zUIChangeColor : MonoBehaviour
{
	public Color enableColor;
	public Color disableColor;

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Toggle handler: true uses enableColor, false disableColor. Needs a Graphic on this object.
	/// </summary>
	public void onValueChanged(bool b)
	{
		GetComponent<Graphic>().color = b ? enableColor : disableColor;
	}
}
