/// <summary>
/// Receives the rewarded video's answers from ADManager.
/// </summary>
public interface ADCallback
{
    void onVideoComplete(int index);
    void onVideoFailed(int index);
    void onVideoClose(int index);
    void onVideoShow(int index);
}
