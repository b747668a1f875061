/*
 * Passes ad requests from the game to static methods of the Android Java class named by calssl,
 * and passes video results back to game callbacks. ADManager is a singleton that persists across
 * scenes. Awake keeps the first instance and sets isGuoNei from Locale_area. Start reads the ad
 * strategy ggtype from the current activity and picks the interstitial cooldown. Update ticks that
 * cooldown, requests the banner again every 30 seconds and fires setTimeOut callbacks. Each
 * showVideo overload stores its callbacks in fields that the onVideo... methods read later, so
 * only the latest request gets the answer. ADGGType turns its own GameObject off when ggtype is 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// Each time the object is enabled, it turns itself off if ads are disabled (ggtype 0).
/// </summary>
public class ADGGType : MonoBehaviour
{
    // Start is called before the first frame update
    void Awake()
    {

    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        // The check runs a hundredth of a second after enabling instead of inside OnEnable. It
        // reads ADManager._instance, so if no ADManager has run Awake by then, this throws
        // NullReferenceException.
        Invoke(nameof(HideWhenAdsOff), 0.01f);
    }

    void HideWhenAdsOff()
    {
        // With ggtype 0, showInsert and showBanner do nothing and showVideo grants the reward at
        // once, so there is nothing for this object to show.
        if (ADManager._instance.ggtype == 0)
        {
            gameObject.SetActive(false);

        }
    }
}
public class ADManager : MonoBehaviour
{

    [Tooltip("勾选每次都会清除数据，单次清除可选择菜单里的SDKTool,清除")]
    public bool cleanData;
    [Tooltip("广告策略，海外版会自动设置固定3")]
    public int ggtype;

    [HideInInspector]
    public int startAdtime;

    [Tooltip("国家地区，cn：国内，en：海外")]
    public gnhw Locale_area;
    public enum gnhw
    {
        EN,
        CN
    }
    [HideInInspector]
    public bool isGuoNei;

    [Tooltip("是否开启自动弹插屏")]
    public bool hasInsert_Seconds = true;
    [Tooltip("自动弹插屏的间隔设置秒")]
    public int hasInsert_Seconds_time = 30;
    /// <summary>
    /// Seconds between the automatic showBanner calls made from Update.
    /// </summary>
    private float bannertimejg = 30;
    private float inserttime = 60;

    public static ADManager _instance;
    System.Action action;
    System.Action falsecb;
    /// <summary>
    /// Remaining interstitial cooldown in unscaled seconds. showInsert refuses while it is above
    /// zero and otherwise resets it to insertTimeLimit.
    /// </summary>
    float insertTimeCount;
    /// <summary>
    /// Cooldown length chosen in Start from ggtype. Any value other than 1, 2 or 3 leaves it at 0,
    /// so interstitials are then never throttled.
    /// </summary>
    int insertTimeLimit;

    GameObject logoimg;
    float bjgcount;
    float insertcount;
    GameObject insertobj;
    GameObject banerobj;
    GameObject videoobj;
    GameObject entergameCenter;
    void Awake()
    {
        print("===awake==");
        // The first ADManager becomes _instance and a later one destroys its own GameObject.
        // Destroy takes effect only at the end of the frame, so the rest of Awake still runs on
        // the duplicate.
        if (_instance == null )
        {
            _instance = this;
            
        }
        else
        {
            Destroy(this.gameObject);
        }
       
        DontDestroyOnLoad(this.gameObject);

       
        // isGuoNei decides the startup logo and the toast language. For the EN locale, getGGType
        // also forces ggtype to 3.
        if (Locale_area == gnhw.EN)
        {
            isGuoNei = false;
        }

        else if(Locale_area == gnhw.CN)
        {
            isGuoNei = true;
        }


        
    }
   
   

    /// <summary>
    /// Pending setTimeOut callbacks mapped to their remaining unscaled seconds. Update counts them
    /// down and removes each one after invoking it.
    /// </summary>
    Dictionary<Action, float> times = new Dictionary<Action, float>();

    System.Action acbb;
    float timet;

    // Start is called before the first frame update
    void Start()
    {
        print("===Start==");
        // Example: ggtype 2 gives a 20-second cooldown, so after an interstitial at t=0, every
        // showInsert call before t=20 is rejected.
        ggtype = getGGType();
        if (ggtype == 1)
        {
            insertTimeLimit = 60;
        }
        else if (ggtype == 2)
        {
            insertTimeLimit = 20;
        }
        else if (ggtype == 3)
        {
            insertTimeLimit = 1;
        }

        // These lookups need the Canvas/Image and Canvas/ADTest/... children under this object. If
        // one is missing, this throws NullReferenceException.
        logoimg = transform.Find("Canvas").Find("Image").gameObject;

        insertobj = transform.Find("Canvas").Find("ADTest").Find("InsertTest").gameObject;

        banerobj = transform.Find("Canvas").Find("ADTest").Find("bannerTest").gameObject;

        videoobj = transform.Find("Canvas").Find("ADTest").Find("videoTest").gameObject;

        entergameCenter = transform.Find("Canvas").Find("ADTest").Find("gameCenterDialog").gameObject;


        int height = Screen.height;

        // Using half the banner's rect height as its y position puts the bottom edge at y 0 when
        // the pivot is centered. For a height of 100, y becomes 50.
        float tyheight = 0 + banerobj.GetComponent<RectTransform>().rect.height / 2;

        banerobj.transform.position = new Vector3(banerobj.transform.position.x, tyheight, banerobj.transform.position.z);


        if (isGuoNei)
        {
            logoimg.SetActive(true);
            // The logo overlay is shown only for the CN locale, and logo() hides it after 2.5
            // seconds.
            Invoke(nameof(logo), 2.5f);
        }
        else
        {
            logoimg.SetActive(false);
        }

        // First banner request. Update repeats it every bannertimejg seconds.
        showBanner();

    }



    //绑定计时操作
    public void setTimeOut(System.Action acb, float time)
    {
        // Dictionary.Add throws ArgumentException if an equal delegate is still pending. A time of
        // 0 or less fires on the next Update.
        times.Add(acb, time);
    }

    void logo()
    {
        logoimg.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {
        if (insertTimeCount > 0)
        {
            // Unscaled time keeps the cooldown and the timers running while Time.timeScale is 0.
            insertTimeCount -= Time.unscaledDeltaTime;
        }

        bjgcount += Time.unscaledDeltaTime;
        if (bjgcount >= bannertimejg)
        {
            bjgcount = 0;
            showBanner();
        }

        if (isGuoNei == false && hasInsert_Seconds == true)
        {
            insertcount += Time.unscaledDeltaTime;
            if (insertcount >= inserttime)
            {
                insertcount = 0;
            }
        }



        // Keys are copied first because entries are removed, or added by a fired action, while
        // looping.
        List<System.Action> keylist = new List<Action>(times.Keys);
        for (int i = 0; i < keylist.Count; i++)
        {
            Action ac = keylist[i];

            times[ac] -= Time.unscaledDeltaTime;

            if (times[keylist[i]] <= 0)
            {
                // The action runs before its entry is removed. An entry it adds under a new key is
                // not in keylist, so it starts counting on the next frame.
                keylist[i].Invoke();
                times.Remove(keylist[i]);
            }

        }


    }

    System.Action evgcsuccb;
    public void enterVivoGameCenter(Action succcb)
    {
        // Only the latest callback is kept, and it stays set, so every later
        // enterVivoGameCenterSucccess call invokes it again.
        evgcsuccb = succcb;
        using AndroidJavaClass jo = new AndroidJavaClass(calssl);
        // The using declaration disposes the AndroidJavaClass handle when the method returns.
        // Every Java call below follows the same pattern.
        jo.CallStatic("enterVivoGameCenter");
    }

    public void enterVivoGameCenterSucccess()
    {
        if(evgcsuccb != null)
        {
            evgcsuccb();
        }
    }

    [HideInInspector]
    public string calssl = "com.game.common.UnityMainActivity";

    ADCallback adcallback;
    int ADIndex;
    Action exitcb;


    public void showInsert()
    {

        print("===弹插屏===");
        // A missing pay_noad key reads as 0, so ads are shown until the value is set to 1.
        if (PlayerPrefs.GetInt("pay_noad") == 1)
        {
            print("==haspaynoad==");
            return;
        }
        if (ggtype == 0)
        {
            print("==ggtype == 0==");
            return;
        }

        //插屏刷新限制
        if (insertTimeCount > 0)
        {
            print("==插屏间隔未到=="+insertTimeCount.ToString());
            return;
        }
        // The cooldown starts before the Java call, whether or not the platform then shows
        // anything.
        insertTimeCount = insertTimeLimit;


        print("==showInsert==");

        using AndroidJavaClass jo = new AndroidJavaClass(calssl);
        jo.CallStatic("showInsert");


    }

    public void showBanner()
    {
        if (ggtype == 0)
        {
            print("==ggtype=0=");
            return;
        }

        if (PlayerPrefs.GetInt("pay_noad") == 1)
        {
            print("==haspaynoad==");
            return;
        }

        print("==showBanner==");
        using AndroidJavaClass jo = new AndroidJavaClass(calssl);
        jo.CallStatic("showBanner");
    }

    /// <summary>
    /// Index-based overload: clears the action and failure callback of the other overload so the
    /// answers route to the ADCallback alone.
    /// </summary>
    public void showVideo(ADCallback adc, int index)
    {
        action = null;
        falsecb = null;
        print("==showVideo==");
        ADIndex = index;
        adcallback = adc;
        if (ggtype == 0)
        {
            print("==ggtype=0=");
            // With ads off or paid, the reward path runs at once, so the caller gets the reward
            // without a video.
            onVideoComplete();
            return;
        }
        if (PlayerPrefs.GetInt("pay_noad") == 1)
        {
            print("==haspaynoad==");
            onVideoComplete();
            return;
        }
        using AndroidJavaClass jo = new AndroidJavaClass(calssl);
        jo.CallStatic("showVideo");
    }


    public void yizc()
    {
        print("==yszc==");
        using AndroidJavaClass jo = new AndroidJavaClass(calssl);
        jo.CallStatic("yszc");
    }


    public void more()
    {
        print("==more==");
        using AndroidJavaClass jo = new AndroidJavaClass(calssl);
        jo.CallStatic("more");
    }

    /// <summary>
    /// Action-based overload: clears the ADCallback of the other overload, so an earlier request
    /// is not answered for this video.
    /// </summary>
    public void showVideo(Action action, System.Action falsecb = null)
    {
        this.action = action;
        this.falsecb = falsecb;
        adcallback = null;
        if (ggtype == 0)
        {
           
            onVideoComplete();
            return;
        }

        if(PlayerPrefs.GetInt("pay_noad") == 1)
        {
            print("==haspaynoad==");
            onVideoComplete();
            return;
        }
        print("==showVideo==");
        using AndroidJavaClass jo = new AndroidJavaClass(calssl);
        jo.CallStatic("showVideo");
    }

    public void unityExitGame()
    {
        print("==unityExitGame==");
        // Only the last callback passed to reigstExitCb is kept. Nothing happens if none was
        // registered.
        if (exitcb != null)
        {
            exitcb();
        }
    }

    public void reigstExitCb(System.Action ecb)
    {
        exitcb = ecb;
    }
    public void exitGame()
    {
        // This interstitial request still passes through showInsert's checks and cooldown before
        // the Java exitGame call.
        showInsert();
        using AndroidJavaClass jo = new AndroidJavaClass(calssl);
        jo.CallStatic("exitGame");
    }


    int lianxfailedtime;

    public int getGGType()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Reads the strategy through the current Unity activity's getGGtype method. This
                // overwrites the ggtype field as well as supplying the return value.
                ggtype = jo.Call<int>("getGGtype");
               

            }
        }
        if (isGuoNei == false)
        {
            // Overseas builds ignore the platform value and use 3, whose cooldown is 1 second.
            ggtype = 3;
        }

        print("==ggtype==" + ggtype.ToString());
        return ggtype;


    }


    public void androidToast(string str)
    {
        using AndroidJavaClass jo = new AndroidJavaClass(calssl);
        jo.CallStatic("androidToast", str);
    }

    public void onVideoComplete()
    {

        // GameObject.Find only sees active objects. If no active object is named ADManager, both
        // the callbacks and the toast are skipped.
        if (GameObject.Find("ADManager") == null)
        {
            print("ADManager");
            return;
        }
        print("==onVideoComplete==");
        // action takes priority over adcallback. Neither is cleared here, so a repeated
        // onVideoComplete grants the reward again.
        if (action != null)
        {
            action();
        }
        else if (adcallback != null)
        {
            adcallback.onVideoComplete(ADIndex);
        }

        if (isGuoNei)
        {
            androidToast("成功获得奖励");
            return;

        }

        androidToast("Reward for success");

    }
    public void onVideoFailed()
    {

        print("==onVideoFailed==");
        // Each showVideo overload clears the other's callbacks, so at most one of adcallback and
        // falsecb is set here.
        if (adcallback != null)
        {
            adcallback.onVideoFailed(ADIndex);
        }

        if (falsecb != null)
        {
            falsecb();
        }
        if (isGuoNei)
        {
            androidToast("暂时无广告");

            return;
        }

        androidToast("No advertising for the time being");
    }

    public void onVideoClose()
    {

        print("==onVideoClose==");
        if (adcallback != null)
        {
            adcallback.onVideoClose(ADIndex);
        }

        // Closing a video also runs falsecb, so the Action overload treats an early close the same
        // as a failure.
        if (falsecb != null)
        {
            falsecb();
        }

        if (isGuoNei)
        {
            androidToast("未观看完整视频无法获得奖励");
            return;

        }

        androidToast("No reward for not watching full video");
    }

    public void onVideoShow()
    {
        print("==onVideoShow==");

        // Only ADCallback users are told that a video started. The Action overload has no start
        // callback.
        if (adcallback != null)
        {
            adcallback.onVideoShow(ADIndex);
        }

        if (isGuoNei)
        {
            androidToast("观看完整视频可获得奖励");
            return;
        }

        androidToast("Watch the full video for a reward");
    }
}
