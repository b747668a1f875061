/*
 * Counts enables of every InertEnable object in one static counter and requests an interstitial
 * once that count exceeds startAdtime. When isdelay is set, the check is deferred by a hundredth
 * of a second.
 */
using UnityEngine;

public class InertEnable : MonoBehaviour
{
    public bool isdelay;

    static int intime;

    private void OnEnable()
    {
     
        intime++;
       
        if (isdelay)
        {
            Invoke(nameof(TryShowInsert), 0.01f);
        }
        else
        {
            TryShowInsert();
        }
     
       
    }

    void TryShowInsert()
    {
        print(gameObject.name + "==onenable"+ intime.ToString());
        if (intime > ADManager._instance.startAdtime)
        {
            ADManager._instance.showInsert();
        }
    }
}
