/*
 * Destroys its own GameObject one second after Start, through Invoke by method name.
 */
using UnityEngine;

public class DelayDestroy : MonoBehaviour
{
    void Start()
    {
        Invoke("DestroySelf", 1);
    }
    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
