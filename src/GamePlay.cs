/*
 * Holds the scene's virtual cameras and character anchors used by the activities, starts the main
 * state machine, and solos the default camera.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

//主游戏场景
public class GamePlay : SingletonMono<GamePlay>
{
    public CinemachineVirtualCamera defaultCM;
    public List<CinemachineVirtualCamera>  virtualCameras;

    public GamePlayFSM GamePlayFSM;
    
    /// <summary>
    /// Looked up by name on each access; returns the FeetModel child of character.
    /// </summary>
    public GameObject model { get { return character.transform.Find("FeetModel").gameObject;} }

    public GameObject character;

    public List<Transform> characters;
    // Start is called before the first frame update
    void Start()
    {
        //开启主状态机
        GamePlayFSM = new GamePlayFSM("GamePlayFSM");
        
        CinemachineBrain.SoloCamera = defaultCM;

    }


    private void OnDestroy()
    {
        CinemachineBrain.SoloCamera = null;
    }
}
