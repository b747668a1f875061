/*
 * Fills a loading bar to 1 over the given time, then runs the callback and pops itself from the
 * Top layer.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : BasePanel
{
    [SerializeField]
    private Image fullImage;

    public override void Hide()
    {
        Destroy(gameObject);
    }

    public override void Show()
    {
        fullImage.fillAmount = 0;
    }

    public async void SetCallBack(System.Action callback,float time = 0.5f)
    {
        fullImage.DOFillAmount(1, time);
        // The callback runs 0.2 s after the fill ends, which is 0.7 s with the default time.
        await TaskUtil.WaitSecond(time + 0.2f);
        callback?.Invoke();
        Singleton<UIManager>.GetInstance.PopPanel("LoadingPanel", UILayer.Top);
    }
}
