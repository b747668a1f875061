// Example: stands for a scene builder's script that calls the ads bridge's members no game script
// calls (placed by prefabs/Ads.json); it prints each answer of the ADCallback.
using UnityEngine;

public class AdsDriver : MonoBehaviour, ADCallback
{
    void Start() => Invoke(nameof(Go), 0.1f);
    void Go()
    {
        var ad = ADManager._instance;
        ad.setTimeOut(() => Debug.Log("driver: timeout"), 0.3f);
        ad.reigstExitCb(() => Debug.Log("driver: exit"));
        ad.enterVivoGameCenter(() => Debug.Log("driver: game centre"));
        // A video with a failure callback, then, once rewarded, one answered to the ADCallback.
        ad.showVideo(() => { Debug.Log("driver: reward"); ad.showVideo(this, 7); }, () => Debug.Log("driver: no reward"));
        ad.exitGame();
    }
    public void onVideoComplete(int index) => Debug.Log("driver: complete " + index);
    public void onVideoFailed(int index) => Debug.Log("driver: failed " + index);
    public void onVideoClose(int index) => Debug.Log("driver: close " + index);
    public void onVideoShow(int index) => Debug.Log("driver: show " + index);
}
