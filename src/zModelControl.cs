/*
 * Spins model parts each frame. The objects in obj_with_move_speed roll about local x at moveSpeed
 * turns per second. The blades spin at bladeSpeed degrees per second, about local x or y as
 * blade_type chooses. Zero or negative speeds leave the parts still.
 */
using UnityEngine;

public class zModelControl : MonoBehaviour
{
    public enum BLADE_TYPE
    {
        BLADE_ROTATE_FIX,
        BLADE_ROTATE_WITH_Y,
    }

    public GameObject[] blade_objs;
    public BLADE_TYPE blade_type;

    public GameObject[] obj_with_move_speed;
    public float moveSpeed;
    public float bladeSpeed;

    void Start()
    {

    }

    void Update()
    {
        if (moveSpeed > 0)
        {
            foreach (GameObject obj in obj_with_move_speed)
            {
                obj.transform.Rotate(new Vector3(moveSpeed * 360 * Time.deltaTime, 0, 0));
            }
        }

        if (bladeSpeed > 0)
        {
            foreach (GameObject blade_obj in blade_objs)
            {
                if (blade_type == BLADE_TYPE.BLADE_ROTATE_FIX)
                {
                    blade_obj.transform.Rotate(Vector3.right, Time.deltaTime * bladeSpeed);
                }
                else if (blade_type == BLADE_TYPE.BLADE_ROTATE_WITH_Y)
                {
                    blade_obj.transform.Rotate(Vector3.up, Time.deltaTime * bladeSpeed);
                }
            }
        }
    }

}
