using UnityEngine;
using UnityEngine.UI;

public class zUIChangeColor : MonoBehaviour
{
	public Color enableColor;
	public Color distableColor;

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Toggle handler: true uses enableColor, false distableColor. Needs a Graphic on this object.
	/// </summary>
	public void onValueChanged(bool b)
	{
		GetComponent<Graphic>().color = b ? enableColor : distableColor;
	}
}
