using UnityEngine;

public class zHomeReaper : zAutoReaper
{
	private int mFarmId;

	private void Start()
	{
		Init();
	}

	/// <summary>
	/// Same order rule as zAutoReaper.SetFarm. mAttachedFarm is not set here, so ResetAutoInitPos
	/// uses the index-0 and otherwise branch.
	/// </summary>
	public void SetHomeLand(Transform farmBlockTrans, Rect rangeRect, int farmId, int autoId)
	{
		RangeRectTransform = farmBlockTrans;
		mRectRange = rangeRect;
		mFarmId = farmId;
		m_IdxAuto = autoId;
		InitMoveRange();
		CalcIdealTurnDist(false);
		ResetAutoInitPos();
	}

	private void Update()
	{
		UpdateReaperLogic();
	}

	private void OnDrawGizmosSelected()
	{
		float y = base.transform.position.y + 0.1f;
		Vector3 vector = new Vector3(minWorld.x, y, minWorld.z);
		Vector3 vector2 = new Vector3(minWorld.x, y, maxWorld.z);
		Vector3 vector3 = new Vector3(maxWorld.x, y, maxWorld.z);
		Vector3 vector4 = new Vector3(vector3.x, vector3.y, vector.z);
		Debug.DrawLine(vector, vector2, Color.yellow);
		Debug.DrawLine(vector, vector4, Color.yellow);
		Debug.DrawLine(vector3, vector2, Color.yellow);
		Debug.DrawLine(vector3, vector4, Color.yellow);
		float num = Mathf.Abs(maxWorld.x - minWorld.x);
		float bodyWidth = GetBodyWidth();
		Vector3 vector5 = new Vector3(minWorld.x + bodyWidth, y, minWorld.z);
		Vector3 vector6 = new Vector3(minWorld.x + bodyWidth, y, maxWorld.z);
		Debug.DrawLine(vector5, vector6, Color.white);
		Vector3 vector7 = new Vector3(maxWorld.x - bodyWidth, y, minWorld.z);
		vector6 = new Vector3(maxWorld.x - bodyWidth, y, maxWorld.z);
		Debug.DrawLine(vector7, vector6, Color.white);
		float num2 = bodyWidth * 2f;
		int num3 = Mathf.CeilToInt((num - num2) / num2);
		for (int i = 1; i < num3 + 1; i++)
		{
			vector5 = new Vector3(minWorld.x + bodyWidth + (float)i * mTurnDist, y, minWorld.z);
			vector6 = new Vector3(minWorld.x + bodyWidth + (float)i * mTurnDist, y, maxWorld.z);
			Debug.DrawLine(vector5, vector6, Color.white);
		}
	}
}
