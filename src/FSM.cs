/*
 * Runs a finite state machine whose per-frame update comes from PublicMono. Each FSM registers its
 * StateUpdate under its name when constructed and forwards each update to the current state's
 * OnUpdate. Translate exits the current state, swaps in the new one and enters it, and stores a
 * state by name the first time it is seen.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class FSM
{
    public class State
    {
        #region 事件变量
        /// <summary>
        /// 进入状态
        /// </summary>
        public System.Action OnEnter;
        /// <summary>
        /// 状态更新
        /// </summary>
        public System.Action OnUpdate;
        /// <summary>
        /// 退出状态
        /// </summary>
        public System.Action OnExit;
        #endregion

        private string name;

        /// <summary>
        /// 状态名
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }



        #region 构造函数
        public State()
        {
            // Without an explicit name, a state is keyed by its runtime class name.
            name = this.GetType().Name;
        }
        public State(string name)
        {
            this.name = name;
        }
        #endregion

        /// <summary>
        /// 初始化事件
        /// </summary>
        public void InitAction()
        {
            // Subclass overrides run only after this call. Calling it twice subscribes them twice.
            OnEnter += EnterAction;
            OnUpdate += UpdateAction;
            OnExit += ExitAction;
        }

        #region 事件虚函数
        public virtual void EnterAction()
        {

        }

        public virtual void UpdateAction()
        {

        }

        public virtual void ExitAction()
        {

        }
        #endregion
    }

    //当前状态类型
    public State currentState;
    //状态集
    public Dictionary<string, State> states = new Dictionary<string, State>();

    public FSM(string fsmName)
    {
        SingletonMono<PublicMono>.GetInstance.AddUpdateAction(fsmName, StateUpdate);
    }
    public FSM(string fsmName, State state) : this(fsmName)
    {
        Translate(state);
    }

    public virtual void Translate(string state)
    {
        // Only names already in states switch; an unknown name does nothing.
        if (states.TryGetValue(state, out State s))
        {
            Translate(s);
        }
    }

    public virtual void Translate(State state)
    {
        // If another state already holds this Name, the dictionary keeps the first one even though
        // this one becomes current.
        if (!states.ContainsKey(state.Name))
        {
            states.Add(state.Name, state);
        }
        // Exit runs on the old state before Enter on the new one. Translating to the current state
        // exits it and enters it again.
        if (currentState != null)
            currentState.OnExit?.Invoke();
        currentState = state;
        currentState.OnEnter?.Invoke();
    }

    private void StateUpdate()
    {
        if (currentState != null)
            currentState.OnUpdate?.Invoke();
    }

}
