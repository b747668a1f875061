// Example: stands for a script that raises a message with a pending action (placed by
// prefabs/Notify.json); no game script passes one.
using UnityEngine;

public class NotifyDriver : MonoBehaviour
{
    void Start() => Invoke(nameof(Go), 1.6f);
    void Go() => UIManager.NotificationMsg("driver message", () => Debug.Log("driver: pending action"));
}
