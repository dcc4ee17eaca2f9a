/*
 * Display state for one box in the scene: its phase, position, rotation and a delayed grow-in
 * scale.
 */
using UnityEngine;

public class zSceneBoxDisplayData 
{
	public enum SCENEBOX_STATE
	{
		FLY_TO_SPOT,
		READY,
		WAIT_TO_CARRY,
		MOVING_TO_TRANSPORT,
		DEAD,
		OUT_OF_PACKAGE,
	}

    public SCENEBOX_STATE State;
	public Vector3 pos;
	public Vector3 euler = Vector3.zero;

    public float displayBornTime;

    public float scale = 1f;

	public zSceneBoxDisplayData()
	{
        Reset();
	}
	
	public void Reset()
	{
        State = SCENEBOX_STATE.FLY_TO_SPOT;
        euler = Vector3.zero;
	}
	
	public void CleanUp()
	{
		Reset();
	}

	/// <summary>
	/// A spot counts as free once its box is being carried away or is gone.
	/// </summary>
	public bool IsPositionEmpty()
	{
		return 
			State == SCENEBOX_STATE.MOVING_TO_TRANSPORT || 
			State == SCENEBOX_STATE.DEAD;
	}

    public void Born()
    {
        displayBornTime = 1.2f;
        scale = 0.2f;
    }

    /// <summary>
    /// After Born, Tick waits 1.2 s, then grows scale from 0.2 at 3 per second, reaching 1 about
    /// 0.27 s later.
    /// </summary>
    public void Tick()
    {
        float delta = Time.deltaTime;

        displayBornTime -= delta;
        if( displayBornTime > 0 ){ return; }

        if( scale < 1 )
        {
            scale = System.Math.Min( 1, scale + delta * 3.0f );
        }
    }
}
