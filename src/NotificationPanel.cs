/*
 * Slide-in message panel driven by the BlockMsg event, plus a button that plays a rewarded video
 * for coins. Start publishes the instance, hides the panel and registers the listeners.
 * ShowBlockMsg tweens the panel in, and the close button runs the static action once and then
 * clears it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NotificationPanel : BasePanel
{
    public GameObject blockMsgPanel;
    public Text blockMsgText;
    public Button blockMsgBtn;

    public Button videoBtn;

    public static NotificationPanel instance;
    public static System.Action action;
    public override void Hide()
    {
       
    }

    public override void Show()
    {
      
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        blockMsgPanel.SetActive(false);
        blockMsgBtn.onClick.AddListener(delegate ()
        {
            // DOComplete finishes any running tween first, so the slide starts from a settled
            // position.
            blockMsgPanel.transform.DOComplete();
            blockMsgPanel.transform.DOMoveX(-1000, 0.2f);
            action?.Invoke();
            action = null;
            blockMsgPanel.SetActive(false);
        });


        videoBtn.onClick.AddListener(delegate
        {

            // When ggtype is 0 or pay_noad is set, showVideo runs this reward immediately without
            // a video.
            ADManager._instance.showVideo(delegate ()
            {
                print("这里写获得奖励的方法");
                //奖励金币
                GameDataManager.GetInstance.data.Coins += 1000;
                GameDataManager.GetInstance.SaveData();
                // Refreshed after the reward, and only where the store is open.
                UIManager.GetInstance.GetPanel("StorePanel", UILayer.Bot)?.Refrash();
            });
           
        });

        EventManager.GetInstance.AddEvent<string>("BlockMsg", ShowBlockMsg);
    }

    public void ShowBlockMsg(string msg)
    {

        blockMsgPanel.SetActive(true);
       
        blockMsgText.text = msg;
        blockMsgPanel.transform.DOComplete();
        blockMsgPanel.transform.localPosition = Vector3.zero;
        // From() animates the panel from world x 1000 to its current centered position.
        blockMsgPanel.transform.DOMoveX(1000, 0.2f).From();
        blockMsgBtn.gameObject.SetActive(true);
       
    }
}
