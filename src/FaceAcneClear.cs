/*
 * Runs the acne-squeezing activity through the IClearActor calls Init, Excute and Exit. Init picks
 * a random face prefab from the loaded FaceAcneData, places acne on distinct random slots under
 * the face, and frames the face with the face camera. Excute is then polled with the current
 * touches: one finger selects and, for the 黑头 type, steers an acne, and two fingers squeeze it
 * until its Intensity reaches 1 and it breaks. remaiseCount, acneItemDict and currentAcne are the
 * state these steps share. When no acne remains, the activity is flagged over, which schedules the
 * recommend panel and a bill entry, and Exit frees the textures, materials and face.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using UnityEngine;

public class FaceAcneClear : SingletonMono<FaceAcneClear>, IClearActor
{
    [HideInInspector]
    public FaceAcneData acneData;
    /// <summary>
    /// Index into acneData.faceInfos, chosen at random by Init; it selects both the face prefab and
    /// the face camera offset.
    /// </summary>
    public int faceIndex;
    private GameObject faceGo;
    private MeshRenderer faceRender;
    public LayerMask faceLayer;
    public LayerMask acneLayer;
    /// <summary>
    /// Number of acne still to squeeze. Init sets it to the placed count, and each break decrements
    /// it. Excute sets it to -1 at zero so that the end-of-game branch runs once.
    /// </summary>
    private int remaiseCount;

    /// <summary>
    /// Spawn slots gathered by Init from the face hierarchy; the list is cleared and refilled on
    /// every Init.
    /// </summary>
    [Header("痘痘位置数据")] public List<Transform> acneItemPositions = new List<Transform>();
    /// <summary>
    /// Placed acne keyed by slot index in acneItemPositions. An entry is removed when its acne
    /// breaks, so a present key means that slot's acne is still live.
    /// </summary>
    public Dictionary<int,Acne> acneItemDict = new Dictionary<int,Acne>();
    
    /// <summary>
    /// Requested acne count. Init clamps it to the slot count and forces it to 1 while the guide is
    /// shown.
    /// </summary>
    [Header("痘痘数量")] public int acneCount = 1;
    /// <summary>
    /// Width and height in pixels of both square render textures created in Init.
    /// </summary>
    public int rtSize = 800;

    [Header("RT绘制数据")]
    public Shader drawLineShader;
    [Header("RT绘制数据")]
    public Shader drawRippleShader;
    private Material drawLineMat;
    private Material drawRippleMat;
    /// <summary>
    /// Cleared to transparent black in Init and bound to the face material's _RippleMask texture.
    /// </summary>
    private RenderTexture currentRT;
    private RenderTexture prevRT;
    [Range(0, 1)] public float rippleRadius;
    [Range(0, 1)] public float Damping;
    [SerializeField]
    private Acne currentAcne;

    private bool isGuidePause;
    /// <summary>
    /// Changing the flag from true to false records guide 1 as done in levelGuide and saves the
    /// game data; setting it to true only stores it.
    /// </summary>
    public bool IsGuidePause
    {
        get => isGuidePause;
        set
        {
            if (isGuidePause!=value&&!value)
            {
                Singleton<GameDataManager>.GetInstance.data.levelGuide[1] = 1;
                Singleton<GameDataManager>.GetInstance.SaveData();
            }

            isGuidePause = value;
        } 
    }

    [SerializeField]
    private bool isLockCM = false;

    /// <summary>
    /// Setting true makes the acne camera follow currentAcne and solos that camera at once, so
    /// currentAcne must already be set. Setting false waits 0.5 s before soloing the face camera,
    /// and does so only if the game is not over by then. Neither switch happens once IsOver is
    /// true, but the field still takes the new value.
    /// </summary>
    public bool IsLockCM
    {
        get => isLockCM;

        set
        {
            if (isLockCM!=value)
            {
               
                if (!IsOver)
                {
                    if (value)
                    {
                        Debug.Log("锁定摄像机,立刻");
                        acneCamera.Follow=currentAcne.transform;
                        CinemachineBrain.SoloCamera = acneCamera;
                    }
                    else
                    {
                        Debug.Log("还原摄像机,延时0.5");
                        TaskUtil.WaitSecondToDo(0.5f,()=>
                        {
                            if (!IsOver)
                            {
                                Debug.Log("还原摄像机");
                                CinemachineBrain.SoloCamera = faceCamera;
                                isLockCM = false;
                            }
                            else
                            {
                                Debug.Log("游戏结束，不还原摄像机");
                            }
                        });
                    }
                }
               
            }

            isLockCM = value;
            Debug.Log(IsLockCM);
        }
    }

    private CinemachineVirtualCamera faceCamera;

    private CinemachineVirtualCamera acneCamera;
    private bool isOver;

    /// <summary>
    /// A change from false to true schedules the RecommendPanel after 2 s and adds a bill entry: a
    /// random whole number from 200 to 299 scaled by 1.2 to 1.6, e.g. 250 × 1.4 = 350. Setting the
    /// same value again adds nothing.
    /// </summary>
    public bool IsOver
    {
        get => isOver;
        set
        {
            if (isOver!=value)
            {
                if (value)
                {
                    TaskUtil.WaitSecondToDo(2,()=>
                    {
                        UIManager.GetInstance.TryGetPanel<RecommendPanel>("RecommendPanel", UILayer.Bot);
                    });
                    
                    float lostRate = UnityEngine.Random.Range(0.2f, 0.6f);
                    PayMgr.GetInstance.payList.Add("挤痘",UnityEngine.Random.Range(200, 300)*(1+lostRate));
                }
            }


            isOver = value;
        } 
    }

    /// <summary>
    /// Loads the activity data once; Init reads acneData from here.
    /// </summary>
    void Start()
    {
        acneData = AssetManager.GetInstance.LoadData<FaceAcneData>("FaceAcneData");
    }

    public void Init()
    {
        SingletonMono<AudioManager>.GetInstance.StopBGM();
        // Goes through the property; a change to false has no side effects, so no bill entry is
        // added here.
        IsOver = false;
        if(PayMgr.GetInstance.nextServices.Contains((int)Act.Acne))
        {
            PayMgr.GetInstance.nextServices.Remove((int)Act.Acne);
        }
        Camera.main.orthographic = false;
        IsLockCM = false;
        drawLineMat = new Material(drawLineShader);
        drawRippleMat = new Material(drawRippleShader);
        // ARGB4444 with no depth buffer; Exit releases and destroys both textures.
        currentRT = new RenderTexture(rtSize, rtSize, 0, RenderTextureFormat.ARGB4444);
        prevRT = new RenderTexture(rtSize, rtSize, 0, RenderTextureFormat.ARGB4444);
        currentRT.Create();
        prevRT.Create();
        
        UIManager.GetInstance.TryGetPanel<LoadingPanel>("LoadingPanel",UILayer.Top).SetCallBack(()=>
        {

        },0.5f);
        // A 0 at levelGuide[1] means the guide has not been finished, so this session runs in
        // guide mode with a single acne.
        if (Singleton<GameDataManager>.GetInstance.data.levelGuide[1]==0)
        {
            IsGuidePause = true;
        }
        acneItemDict.Clear();
        acneItemPositions.Clear();
        // 根据id实例化
        faceIndex = UnityEngine.Random.Range(0,acneData.faceInfos.Count);
        faceGo = Instantiate(acneData.faceInfos[faceIndex].prefab);
        faceGo.transform.SetParent( GamePlay.GetInstance.characters[1],false);
        faceCamera = GamePlay.GetInstance.virtualCameras[1];
        
        CinemachineBrain.SoloCamera = faceCamera;
        faceCamera.GetComponent<CinemachineCameraOffset>().m_Offset = acneData.faceInfos[faceIndex].offset;
        
        acneCamera = GamePlay.GetInstance.virtualCameras[5];
    
        // The face hierarchy is read by position: child 0 holds the mesh renderer, and the first
        // child of child 1 holds one slot per acne position, each slot with its own child 0.
        faceRender = faceGo.transform.GetChild(0).GetComponentInChildren<MeshRenderer>();
        //初始化，障碍物都关闭
        for (int i = 0; i < faceGo.transform.GetChild(1).GetChild(0).childCount; i++)
        {
            // Each slot's first child is hidden, and the slot itself becomes a candidate position.
            faceGo.transform.GetChild(1).GetChild(0).GetChild(i).GetChild(0).gameObject.SetActive(false);
            acneItemPositions.Add(faceGo.transform.GetChild(1).GetChild(0).GetChild(i));
        }
     
        //规定痘痘数量，不能大于地点数量
        int count=Mathf.Clamp(acneCount, 0, acneItemPositions.Count);

       // Guide mode overrides the clamp. For example, with 4 slots and acneCount 6 the count is 4,
       // or 1 during the guide.
       count = IsGuidePause ? 1 : count;
        //随机位置生成痘痘
        for (int i = 0; i < count;)
        {
            // Draws slots until count distinct ones are used. i only advances on a free slot, and
            // the clamp above keeps count within the slot total, so the loop can finish.
            int posID = UnityEngine.Random.Range(0, acneItemPositions.Count);
            if (!acneItemDict.ContainsKey(posID))
            {
                // Every placed acne uses the first AcneInfo entry for its prefab, type, starting
                // intensity, effect and sound.
                AcneInfo data = acneData.acneInfos[0];
                
                GameObject go = Instantiate(data.prefab);
                go.transform.SetParent(acneItemPositions[posID],false);

                Acne acne = go.GetComponent<Acne>();
                acne.type = data.type;
                acne.Intensity = data.intensity;
                acne.fxPrefab = data.fx;
                acne.clip = data.audio;
                acneItemDict.Add(posID, acne);
                i++;
            }
        }

        remaiseCount = count;
        //初始化 RT
        TextureUtil.SetColor(currentRT,new Color(0,0,0,0));
        TextureUtil.SetColor(prevRT,new Color(0,0,0,0));
        
        // Reading material gives this renderer its own material instance, so the mask is bound
        // without touching the shared asset.
        faceRender.material.SetTexture("_RippleMask",currentRT);
        
        UIManager.GetInstance.TryGetPanel<FaceAcnePanel>("FaceAcnePanel",UILayer.Bot);

        if (IsGuidePause)
        {
            UIManager.GetInstance.TryGetPanel<GuidePanel>("GuidePanel",UILayer.Mid).SetGuide(1);
        }
    }

    /// <summary>
    /// Called each frame with Input.touches. A single touch selects an acne, and exactly two
    /// touches squeeze the acne under their midpoint. The method is async void, so the 2 s wait at
    /// the end does not block the caller; later calls skip everything because IsOver is already
    /// true.
    /// </summary>
    public async void Excute()
    {
        Touch[] points = Input.touches;

        if (!IsOver)
        {
            // 痘痘可挤的时候
            if (remaiseCount > 0)
            {
                // 手指
                if (points.Length == 1)
                {
                    // A new touch on the acne layer picks the Acne on the hit object's parent and
                    // locks the camera onto it.
                    if (points[0].phase == TouchPhase.Began)
                    {
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(points[0].position), out var hit, 1000,acneLayer))
                        {
                            currentAcne = hit.transform.parent.GetComponent<Acne>();
                            if (currentAcne && !IsLockCM)
                            {
                                IsLockCM = true;
                            }
                        }
                    }
                    else if (points[0].phase == TouchPhase.Ended || points[0].phase == TouchPhase.Canceled)
                    {
                        currentAcne = null;
                    }
                    else if (currentAcne?.type == AcneType.黑头)
                    {
                        // While the finger moves or rests on a 黑头 acne, the acne tilts toward the
                        // surface normal under the finger. This happens only while its intensity
                        // is below 0.4 and the normal lies within about 53° of its up axis (dot >
                        // 0.6). Missing the acne or hitting another one sets flag instead.
                        bool flag = false;
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(points[0].position), out var hit, 1000,acneLayer))
                        {
                            if (hit.transform.parent.GetComponent<Acne>()==currentAcne)
                            {
                                if (currentAcne.Intensity < 0.4f && currentAcne.type == AcneType.黑头 && Vector3.Dot(hit.normal,currentAcne.transform.up)>0.6f && IsLockCM)
                                {
                                    currentAcne.acneContent.up= Vector3.Slerp(currentAcne.acneContent.up,hit.normal,0.6f);
                                }
                        
                            }
                            else
                            {
                                flag = true;
                            }
                        }
                        else
                        {
                            flag = true;
                        }

                        if (flag && IsLockCM)
                        {
                            // Falls back to a raycast against every layer and turns acneContent
                            // about the vertical toward the touched point. Both vectors are
                            // flattened to the horizontal plane, and the Lerp closes 60% of the
                            // turn each frame.
                            if (Physics.Raycast(Camera.main.ScreenPointToRay(points[0].position),
                                out var lh, 1000))
                            {
                                if (currentAcne==null)
                                {
                                      currentAcne = lh.transform.parent.GetComponent<Acne>();
                                }
                 
                                if (currentAcne!=null && currentAcne.Intensity < 0.4f)
                                {
                                    Vector3 v1 = (lh.point - currentAcne.acneContent.position);
                                    v1.y = 0;
                                    Vector3 v2 = currentAcne.acneContent.up;
                                    v2.y = 0;
        
                                   currentAcne.acneContent.rotation=Quaternion.Lerp(currentAcne.acneContent.rotation
                                            ,Quaternion.FromToRotation(v2,v1)*currentAcne.acneContent.rotation,0.6f);
                        
                                } 
                                
                            }
                        }
                  
                    }
                }

                // 两指
                if (points.Length == 2)
                {
                    // The squeeze point is the midpoint of the two fingers, e.g. (100,200) and
                    // (300,400) give (200,300).
                    Vector2 point = (points[0].position + points[1].position) * 0.5f;
                    Debug.Log("挤痘物理检测");
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(point), out var hit, 1000,acneLayer))
                    {
                        currentAcne = hit.transform.parent.GetComponent<Acne>();
                       
                        Debug.Log($"currentAcne:{currentAcne}");
                        
                    
                        // The squeeze sound plays only on the frame when either finger first
                        // lands.
                        if (points[0].phase == TouchPhase.Began || points[1].phase == TouchPhase.Began)
                        {
                            AudioManager.GetInstance.PlayFX(currentAcne.clip);
                        }

                        // Any squeeze in guide mode raises FaceGuideEnd.
                        if (IsGuidePause)
                        {
                            EventManager.GetInstance.TriggerEvent("FaceGuideEnd");
                        }
                        
                        if (currentAcne.Intensity < 1)
                        {
                            // Intensity grows by half a unit per second, so from 0 a continuous
                            // squeeze takes 2 s to reach 1 (about 0.0083 per frame at 60 fps).
                            currentAcne.Intensity += Time.deltaTime*0.5f;

                            if (currentAcne.type == AcneType.黑头)
                            {
                                // Raises the head from OriginPos by up to 0.01 units along its up
                                // axis, in step with Intensity.
                                currentAcne.acneContent.transform.position = Vector3.Lerp(currentAcne.OriginPos,currentAcne.OriginPos + currentAcne.acneContent.up * 0.01f,
                                    currentAcne.Intensity);
                            }
                            else if (currentAcne.type == AcneType.爆浆)
                            {  
                                
                                // Each finger position is replaced by its world hit point when a
                                // ray from it hits anything. The direction is normalized before y
                                // is zeroed, so the vector pushed can be shorter than 1.
                                Vector3 p1 = points[0].position;
                                Vector3 p2 = points[1].position;
                                if (Physics.Raycast(Camera.main.ScreenPointToRay(p1), out var RayHit))
                                {
                                    p1 = RayHit.point;
                                }

                                if (Physics.Raycast(Camera.main.ScreenPointToRay(p2), out RayHit))
                                {
                                    p2 = RayHit.point;
                                }

                                Vector3 dir = (p1 - p2).normalized;
                                dir.y = 0;
                                Debug.Log(dir);
                                currentAcne.Push(dir);
                            }
                        }
                        else
                        {
                            // Reached once Intensity is at least 1. The reverse lookup finds
                            // currentAcne's slot key so that it is removed and counted only once;
                            // later squeezes on the same broken acne fail ContainsValue and do
                            // nothing.
                            if (acneItemDict.ContainsValue(currentAcne))
                            {
                                int key=-1;
                                foreach (var a in acneItemDict)
                                {
                                    if(a.Value==currentAcne)
                                    {
                                        key=a.Key;
                                        break;
                                    }
                                }
                                if(key>=0)
                                {
                                    acneItemDict.Remove(key);
                                
                                    remaiseCount--;
                                    if (currentAcne.type == AcneType.黑头)
                                    {
                                        Vector3 v3 = currentAcne.acneContent.up*0.02f;
                                        // Tweens acneContent's local position to 0.02 units along
                                        // its up axis over 0.3 s.
                                        currentAcne.acneContent.DOLocalMove(v3, 0.3f);
                                    }
                                    currentAcne.AcneBreak();
                                    Debug.Log("挤痘完成");
                                }
                                else
                                {
                                    Debug.Log("挤痘完成Erro");
                                }
                                
                            }    
                        }
                    }
                }
            }
            
            else if (remaiseCount == 0)
            {
                // Setting -1 makes this branch run only once.
                remaiseCount = -1;
                IsOver = true;
                await  TaskUtil.WaitSecond(2);
                GameManager.GetInstance.WinFXExplore();
            }
        }
    }

    /// <summary>
    /// Frees what Init created and returns the view to the default camera. Init must have run
    /// first, because the textures and face are used here without null checks.
    /// </summary>
    public void Exit()
    {
        Destroy(drawLineMat);
        Destroy(drawRippleMat);
        currentRT.Release();
        prevRT.Release();
        Destroy(currentRT);
        Destroy(prevRT);
        acneItemDict.Clear();
        CinemachineBrain.SoloCamera = GamePlay.GetInstance.defaultCM;
        Destroy(faceGo);
        UIManager.GetInstance.PopPanel("FaceAcnePanel",UILayer.Bot);
        UIManager.GetInstance.PopPanel("GuidePanel",UILayer.Mid);
    }
}
