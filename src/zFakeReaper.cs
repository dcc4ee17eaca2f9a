/*
 * Runs reaper logic for a display reaper that is visible, with cut effects and sound, only while
 * its local position lies inside the farm's plant rect.
 */
using UnityEngine;

public class zFakeReaper : zReaperBase
{
    public Vector3 PosStart;
    public Vector3 PosEnd;

    private Vector2 curPos2D;

    void Start()
    {
        Init();
        mBC = null;
    }

    public bool IsInFarmRange()
    {
        // Local x and z are tested against plantRect, so the rect is read in the parent's space.
        curPos2D.x = transform.localPosition.x;
        curPos2D.y = transform.localPosition.z;
        return mAttachedFarm.plantRect.Contains(curPos2D);
    }

    void Update()
    {
        bool _in_farm_range = IsInFarmRange();
        if (_in_farm_range)
        {
            transform.localScale = Vector3.one;
        }
        else if (!_in_farm_range)
        {
            transform.localScale = Vector3.zero;
        }

        if (_in_farm_range)
        {
            // hold the particles show a lot
            foreach (ParticleGroup pg in m_ParticleGroup)
            {
                // Refreshed every frame while in range, so the effects keep going.
                pg.remainFxTime = 0.2f;
            }
            TryPlayCutSFX();
        }

        UpdateReaperLogic();
    }
}
