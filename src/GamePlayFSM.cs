/*
 * Top-level game state machine. The constructor creates one State per GameState name and wires the
 * enter, update and exit of each service state to the matching singleton's Init, Excute and Exit.
 * It then starts in Idle. Idle has no enter handler at first. Its Exit attaches Enter the first
 * time Idle is left, so the loading and service-select flow and the music run on every later
 * return to Idle but not at construction. Translate(GameState) forwards by enum name.
 */
using UnityEngine;

public class GamePlayFSM : FSM
{
    /// <summary>
    /// 关卡
    /// </summary>
    public enum GameState
    {
        Idle,
        FeetSkin,
        Acne,
        Scratch,
        Cupping,
        Moxibustion,
        VIPRoom,
        Pay
    }
    public GamePlayFSM(string name) : base(name)
    {
        foreach (var s in typeof(GameState).GetEnumNames())
        {
            // Keys are enum names, so the string and enum Translate overloads address the same
            // states.
            states.Add(s,new State(s));
        }
        // InitState indexes states by name, so it must run after they are created. Translate comes
        // last so that handlers are already bound.
        InitState();
        Translate(GameState.Idle);
    }
    /// <summary>
    /// 状态切换
    /// </summary>
    /// <param name="gameState"></param>
    public void Translate(GameState gameState)
    {
        Translate(gameState.ToString());
    }
    /// <summary>
    /// 状态初始化
    /// </summary>
    void InitState()
    {
        //默认
        State defaultState = states[GameState.Idle.ToString()];
        defaultState.OnUpdate += Update;
        defaultState.OnExit += Exit;
        //足部刮痧
        State feetSkinState = states[GameState.FeetSkin.ToString()];
        // Singleton instances are resolved here, so each handler stays bound to the instance that
        // exists at construction time.
        feetSkinState.OnEnter += SingletonMono<FeetSkinClear>.GetInstance.Init;
        feetSkinState.OnUpdate += SingletonMono<FeetSkinClear>.GetInstance.Excute;
        feetSkinState.OnExit += SingletonMono<FeetSkinClear>.GetInstance.Exit;
        //面部刮痧
        State faceAcneState = states[GameState.Acne.ToString()];
        faceAcneState.OnEnter += SingletonMono<FaceAcneClear>.GetInstance.Init;
        faceAcneState.OnUpdate += SingletonMono<FaceAcneClear>.GetInstance.Excute;
        faceAcneState.OnExit += SingletonMono<FaceAcneClear>.GetInstance.Exit;
        //背部刮痧
        State scratchState = states[GameState.Scratch.ToString()];
        scratchState.OnEnter += SingletonMono<ScratchClear>.GetInstance.Init;
        scratchState.OnUpdate += SingletonMono<ScratchClear>.GetInstance.Excute;
        scratchState.OnExit += SingletonMono<ScratchClear>.GetInstance.Exit;
        //拔罐
        State cuppingState = states[GameState.Cupping.ToString()];
        cuppingState.OnEnter += SingletonMono<CuppingClear>.GetInstance.Init;
        cuppingState.OnUpdate += SingletonMono<CuppingClear>.GetInstance.Excute;
        cuppingState.OnExit += SingletonMono<CuppingClear>.GetInstance.Exit;
        //艾灸
        State moxibustionState = states[GameState.Moxibustion.ToString()];
        moxibustionState.OnEnter += SingletonMono<MoxibustionClear>.GetInstance.Init;
        moxibustionState.OnUpdate += SingletonMono<MoxibustionClear>.GetInstance.Excute;
        moxibustionState.OnExit += SingletonMono<MoxibustionClear>.GetInstance.Exit;
        //VIP房间
        State vipRoomState = states[GameState.VIPRoom.ToString()];
        vipRoomState.OnEnter += SingletonMono<VIPRoom>.GetInstance.Init;
        vipRoomState.OnUpdate += SingletonMono<VIPRoom>.GetInstance.Excute;
        vipRoomState.OnExit += SingletonMono<VIPRoom>.GetInstance.Exit;
        //支付
        State PayState = states[GameState.Pay.ToString()];
        PayState.OnEnter += Singleton<PayMgr>.GetInstance.Init;
        PayState.OnUpdate += Singleton<PayMgr>.GetInstance.Excute;
        PayState.OnExit += Singleton<PayMgr>.GetInstance.Exit;
    }

    void Enter()
    {
        // Switches the main camera to perspective when returning to Idle.
        Camera.main.orthographic = false;
        // Opens the loading panel and gives it a callback that opens ServiceSelectPanel.
        Singleton<UIManager>.GetInstance.TryGetPanel<LoadingPanel>("LoadingPanel", UILayer.Top).SetCallBack(() => Singleton<UIManager>.GetInstance.TryGetPanel<ServiceSelectPanel>("ServiceSelectPanel", UILayer.Bot), 0.5f);
        SingletonMono<AudioManager>.GetInstance.PlayBGM(SingletonMono<GameManager>.GetInstance.AudioData.bgm);
    }
    void Update() { }

    void Exit()
    {
        // The null check attaches Enter only once, however many times Idle is left.
        if (states[GameState.Idle.ToString()].OnEnter == null)
            states[GameState.Idle.ToString()].OnEnter += Enter;
        // The service-select panel is closed whenever Idle is exited.
        Singleton<UIManager>.GetInstance.PopPanel("ServiceSelectPanel", UILayer.Bot);
    }
}
