/*
 * Reuses the automatic reaper's lane pattern on a home plot given directly as a transform and
 * rect. It never calls SetFarm, so when no farm is attached, ResetAutoInitPos places the reaper by
 * autoId through its no-farm branch.
 */
using UnityEngine;

public class zHomeReaper : zAutoReaper
{
	private int mFarmId;

	private void Start()
	{
		Init();
	}

	public void SetHomeLand(Transform farmBlockTrans, Rect rangeRect, int farmId, int autoId)
	{
		// Same setup order as SetFarm: range, world corners, lane spacing, then start position and
		// hold.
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
		// Drawn just above the reaper's height, always around its own range, with lane lines
		// spaced by the current mTurnDist.
		float y = transform.position.y + 0.1f;
		Vector3 bottomLeft = new Vector3(minWorld.x, y, minWorld.z);
		Vector3 topLeft = new Vector3(minWorld.x, y, maxWorld.z);
		Vector3 topRight = new Vector3(maxWorld.x, y, maxWorld.z);
		Vector3 bottomRight = new Vector3(topRight.x, topRight.y, bottomLeft.z);
		Debug.DrawLine(bottomLeft, topLeft, Color.yellow);
		Debug.DrawLine(bottomLeft, bottomRight, Color.yellow);
		Debug.DrawLine(topRight, topLeft, Color.yellow);
		Debug.DrawLine(topRight, bottomRight, Color.yellow);
		float totalWidth = Mathf.Abs(maxWorld.x - minWorld.x);
		float bodyWidth = GetBodyWidth();
		Vector3 laneStart = new Vector3(minWorld.x + bodyWidth, y, minWorld.z);
		Vector3 laneEnd = new Vector3(minWorld.x + bodyWidth, y, maxWorld.z);
		Debug.DrawLine(laneStart, laneEnd, Color.white);
		Vector3 rightStart = new Vector3(maxWorld.x - bodyWidth, y, minWorld.z);
		laneEnd = new Vector3(maxWorld.x - bodyWidth, y, maxWorld.z);
		Debug.DrawLine(rightStart, laneEnd, Color.white);
		float span = bodyWidth * 2f;
		int laneCount = Mathf.CeilToInt((totalWidth - span) / span);
		for (int i = 1; i < laneCount + 1; i++)
		{
			laneStart = new Vector3(minWorld.x + bodyWidth + i * mTurnDist, y, minWorld.z);
			laneEnd = new Vector3(minWorld.x + bodyWidth + i * mTurnDist, y, maxWorld.z);
			Debug.DrawLine(laneStart, laneEnd, Color.white);
		}
	}
}
