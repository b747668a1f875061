using System.Collections.Generic;
using UnityEngine;

public class ParticalCollisionT : MonoBehaviour
{
    /// <summary>
    /// 粒子
    /// </summary>
    public ParticleSystem particle;
    /// <summary>
    /// 粒子碰撞信息
    /// </summary>
    public List<ParticleCollisionEvent> collisionEvents;

    // Start is called before the first frame update
    void Start()
    {
        collisionEvents = new List<ParticleCollisionEvent>();
    }

    /// <summary>
    /// 粒子碰撞
    /// </summary>
    private void OnParticleCollision(GameObject other)
    {
        Debug.Log(other.name);
        // The list is reused; GetCollisionEvents fills it and returns the count, and the loop
        // relies on that count.
        int count = particle.GetCollisionEvents(other, collisionEvents);
        for (int i = 0; i < count; i++)
        {
            ParticleCollisionEvent e = collisionEvents[i];
            Debug.Log(string.Format("inter:{0}", e.intersection));
            Debug.Log(string.Format("velocity:{0}", e.velocity));
        }
    }
}
