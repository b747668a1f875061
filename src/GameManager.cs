/*
 * Loads the global, audio, store and VIP room data at startup and opens the welcome and
 * notification panels behind a loading panel. It starts background music after 1 s and provides
 * the shared win effect.
 */
using Cinemachine;
using UnityEngine;

public class GameManager : SingletonMono<GameManager>
{
    [HideInInspector]
    public GlobalData GlobalData;
    [HideInInspector]
    public AudioData AudioData;
    [HideInInspector]
    public StoreData StoreData;
    [HideInInspector]
    public VIPRoomData VIPRoomData;
    
    // Start is called before the first frame update
    void Start()
    {
        GlobalData = AssetManager.GetInstance.LoadData<GlobalData>("GlobalData");
        AudioData = AssetManager.GetInstance.LoadData<AudioData>("AudioData");
        StoreData = AssetManager.GetInstance.LoadData<StoreData>("StoreData");
        VIPRoomData = AssetManager.GetInstance.LoadData<VIPRoomData>("VIPRoomData");
        UIManager.GetInstance.TryGetPanel<LoadingPanel>("LoadingPanel",UILayer.Top).SetCallBack(()=>
        {
           //打开欢迎界面
           UIManager.GetInstance.TryGetPanel<WelcomePanel>("WelcomePanel",UILayer.Bot);
           
           UIManager.GetInstance.TryGetPanel<NotificationPanel>("NotificationPanel",UILayer.Sys);

          
        },0.5f);
        
        TaskUtil.WaitSecondToDo(1, () =>
        {
            SingletonMono<AudioManager>.GetInstance.PlayBGM(AudioData.bgm);
        });
        
    }

    /// <summary>
    /// Parents the win effect to the main camera, keeping its local offset so it moves with the
    /// view, and destroys it after 2 s.
    /// </summary>
    public void WinFXExplore()
    {
        var go= Instantiate(GlobalData.winFX);
        go.transform.SetParent(Camera.main.transform,false);
        Destroy(go,2);
    }

    private void OnDestroy()
    {
        // Clears the static solo camera so it does not stay set after this object is gone.
        CinemachineBrain.SoloCamera = null;
    }
}
