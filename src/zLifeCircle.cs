/*
 * Counts scaled game time from BeginLifeCircle and destroys its GameObject once the given lifetime
 * has passed.
 */
using UnityEngine;

public class zLifeCircle : MonoBehaviour
{
    float m_Duration;
    float m_LifeTime = -1;
    public void BeginLifeCircle(float life_time = 1)
    {
        m_Duration = 0;
        m_LifeTime = life_time;
    }
    void Update()
    {
        if (m_LifeTime > 0)
        {
            m_Duration += Time.deltaTime;
            if (m_Duration >= m_LifeTime)
            {
                // Setting -1 stops the counting, so the destroy call is made only once.
                m_LifeTime = -1;
                zUtils.DestroyGameObject(gameObject);
            }
        }
    }
}
