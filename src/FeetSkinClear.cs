/*
 * Runs the foot-skin cleaning activity through Init, Excute and Exit. Init spawns the feet and the
 * chosen tool, shows one random skin patch, and gives that patch a material whose _Mask is a
 * 100×100 splat texture. Excute then paints into that texture at the UV under the finger, while
 * the tool model and an effect follow the hit point. A coroutine compares the painted mask with
 * the patch texture each second; once the check fails, it hides the patch and advances ClearStep,
 * ending the game when no patch remains. Guide state, ClearStep and the mask texture are shared by
 * these parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class FeetSkinClear : SingletonMono<FeetSkinClear>, IClearActor
{
    [HideInInspector] public FeetSkinData data;

    /// <summary>
    /// Index into data.feets for the spawned feet prefab; Init does not change it.
    /// </summary>
    public int feetDataIndex;
    
    /// <summary>
    /// Child index of the randomly shown patch; it also selects the threshold in data.capacitys.
    /// </summary>
    public int currentFeetSkinIndex;
    
    //工具ID
    public int toolIndex;
    private GameObject feetGo;

    /// <summary>
    /// Index into feetSkinGarbages of the patch being cleaned. Excute only paints while it is below
    /// 2, and Exit resets it to 0.
    /// </summary>
    private int clearStep;

    public int ClearStep
    {
        get => clearStep;
        set
        {
            clearStep = value;
        }
    }

    public Shader _drawShader;
    public Shader _alphaShader;
    /// <summary>
    /// 100×100 ARGB4444 mask that Excute paints into. It is reset to black for each patch and read
    /// by FeetSkinAnalysis.
    /// </summary>
    private RenderTexture _splatmap;
    private MeshRenderer currentRender;
    public Material paintMat;

    //工具的一些数据
    public Transform currentFXTrans;
    private FeetSkinTool currentToolInfo;
    private GameObject currentToolModel;
    public GameObject[] feetSkinGarbages;
    public GameObject currentGarbageObj;
    /// <summary>
    /// CPU copy of the patch's main texture, which is compared against the mask.
    /// </summary>
    private Texture2D tex2D;
    public LayerMask raycastLayer;
    public bool isClearning;
    public Vector2 paintSize;
    Coroutine vibrateC;
    Coroutine feetSkinAnalysisC;
    private bool isGuidePause;

    /// <summary>
    /// A change from true to false saves guide 0 as done and starts the analysis and vibration
    /// coroutines; Init's non-guide branch starts them directly.
    /// </summary>
    public bool IsGuidePause
    {
        get => isGuidePause;
        set
        {
            if (isGuidePause!=value&&!value)
            {
                Singleton<GameDataManager>.GetInstance.data.levelGuide[0] = 1;
                Singleton<GameDataManager>.GetInstance.SaveData();
                
                feetSkinAnalysisC=StartCoroutine(FeetSkinAnalysis());
                vibrateC = StartCoroutine(VibrateAsync());
            }

            isGuidePause = value;
        } 
    }

    private bool isOver;

    /// <summary>
    /// A change from false to true stops the effect sound, opens the RecommendPanel after 2 s, and
    /// bills a random whole number from 200 to 299 scaled by 1.2 to 1.6, e.g. 260 × 1.5 = 390.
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
                     SingletonMono<AudioManager>.GetInstance.FX.Stop();
                     TaskUtil.WaitSecondToDo(2,()=>
                     {
                         UIManager.GetInstance.TryGetPanel<RecommendPanel>("RecommendPanel", UILayer.Bot);
                     });
                     
                     float lostRate = UnityEngine.Random.Range(0.2f, 0.6f);
                     PayMgr.GetInstance.payList.Add("修脚",UnityEngine.Random.Range(200, 300)*(1+lostRate));
                }
            }
            isOver = value;
        } 
    }

    // Start is called before the first frame update
    void Start()
    {
        data = AssetManager.GetInstance.LoadData<FeetSkinData>("FeetSkinData");

    }

    //add the model to the virtual scene
    public void Init()
    {
        
        SingletonMono<AudioManager>.GetInstance.StopBGM();
        // Sets the field directly, so this reset bypasses the IsOver setter.
        isOver = false;

        // The used-tool list is cleared only when FeetSkin was pending in nextServices.
        if(PayMgr.GetInstance.nextServices.Contains((int)Act.FeetSkin))
        {
            PayMgr.GetInstance.nextServices.Remove((int)Act.FeetSkin);
            usedTools.Clear();
        }
        Camera.main.orthographic = false;
        // render texture
        _splatmap = new RenderTexture(100, 100, 0, RenderTextureFormat.ARGB4444);
        _splatmap.Create();
        TextureUtil.SetColor(_splatmap,Color.black);
        UIManager.GetInstance.DebugPanel.rawImage.texture = _splatmap;
        
        CinemachineBrain.SoloCamera = SingletonMono<GamePlay>.GetInstance.virtualCameras[0];
        //create feet
        feetGo = Instantiate(data.feets[feetDataIndex]);

        feetGo.transform.SetParent(SingletonMono<GamePlay>.GetInstance.characters[0], false);
        feetGo.transform.localPosition = Vector3.zero;
        
        //create tool

        currentToolInfo = data.tools[toolIndex];

         currentToolModel = Instantiate(currentToolInfo.prefab);
        currentToolModel.transform.SetParent(feetGo.transform);
        
        //generate garbage
        currentFeetSkinIndex = UnityEngine.Random.Range(0, feetGo.transform.GetChild(0).GetChild(0).childCount);

        // Holds a single patch, so clearing it ends the activity.
        feetSkinGarbages = new GameObject[1];
        feetSkinGarbages[0]=feetGo.transform.GetChild(0).GetChild(0).GetChild(currentFeetSkinIndex).gameObject;

        for (int i = 0; i < feetGo.transform.GetChild(0).GetChild(0).childCount; i++)
        {
            if (i != currentFeetSkinIndex)
            {
                feetGo.transform.GetChild(0).GetChild(0).GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                feetGo.transform.GetChild(0).GetChild(0).GetChild(i).gameObject.SetActive(true);
                
            }
        }

        // initial shader
        
        paintMat = new Material(_drawShader);
        
        paintMat.SetVector("_Color", Color.red);
        
        // ClearStep must be 0 here because the array has one element; Exit restores that value.
        InitFeetGarbage(feetSkinGarbages[ClearStep]);

        if (Singleton<GameDataManager>.GetInstance.data.levelGuide[0]==0)
        {
            IsGuidePause = true;
            UIManager.GetInstance.TryGetPanel<GuidePanel>("GuidePanel",UILayer.Mid).SetGuide(0);
        }
        else
        {
            IsGuidePause = false;
            feetSkinAnalysisC=StartCoroutine(FeetSkinAnalysis());
            vibrateC = StartCoroutine(VibrateAsync());
            // Opens the SellPanel once if any FeetSkin entry in gameToolUnlock is 0.
            foreach (int t in Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.FeetSkin])
            {
                if (t==0)
                {
                    UIManager.GetInstance.TryGetPanel<SellPanel>("SellPanel",UILayer.Mid).SetInfo((int)Act.FeetSkin);
                    break;
                }
            }
        }
       
        //open ui
        UIManager.GetInstance.TryGetPanel<FeetSkinPanel>("FeetSkinPanel", UILayer.Bot);
        
    }

    /// <summary>
    /// Swaps the tool model. Each tool is billed as used only the first time it is picked in this
    /// visit.
    /// </summary>
    public void SetTool(int index)
    {
        // Sets the brush size from the tool. It reaches paintMat on the next painted frame or when
        // the next patch is prepared.
        toolIndex = index;
        currentToolInfo = data.tools[toolIndex];
        paintSize = data.tools[toolIndex].size;
      
        if (currentToolModel!=null)
        {
            Destroy(currentToolModel);
        }
        currentToolModel = Instantiate(data.tools[toolIndex].prefab);

        if (!usedTools.Contains(toolIndex))
        {
            usedTools.Add(toolIndex);
            PayMgr.GetInstance.usedTools.Add(data.tools[toolIndex].sprite);
        }
    }

    private List<int> usedTools = new List<int>();
    /// <summary>
    /// Prepares a patch for painting. It clears the mask, swaps the renderer's material for a new
    /// alpha-shader material that keeps the old _MainTex, copies that texture to tex2D, and binds
    /// the mask as _Mask.
    /// </summary>
    private  void InitFeetGarbage(GameObject feetGarbage)
    {
        TextureUtil.SetColor(_splatmap,Color.black);
        
        currentRender = feetGarbage.GetComponent<MeshRenderer>();
        Texture tex = currentRender.material.GetTexture(Shader.PropertyToID("_MainTex"));
        currentRender.material = new Material(_alphaShader);
        currentRender.material.SetTexture(Shader.PropertyToID("_MainTex"), tex);
        
         tex2D = TextureUtil.TextureToTexture2D(tex);
       
       
        currentRender.material.SetTexture("_Mask", _splatmap);
        currentGarbageObj = feetGarbage;
        paintMat.SetFloat("_Width", paintSize.x);
        paintMat.SetFloat("_Heigh", paintSize.y);
    }

    IEnumerator VibrateAsync()
    {
        while (!IsOver)
        {
            yield return new WaitForSeconds(0.6f);
        }
    }

    //Analysis the capacity of feet skin that is not clear up
    IEnumerator FeetSkinAnalysis()
    {
        // Every second, TextureUtil.CheckTexture compares the mask with tex2D against this patch's
        // threshold and writes capacity by reference. A false result hides the patch, which also
        // ends this loop. With one patch, ClearStep goes from 0 to 1, which is not below the array
        // length, so the win effect plays and IsOver is set.
        while (currentGarbageObj.activeSelf)
        {
            yield return new WaitForSeconds(1f);

        
            if (!TextureUtil.CheckTexture(tex2D,_splatmap,ref capacity,data.capacitys[currentFeetSkinIndex]))
            {
                currentGarbageObj.SetActive(false);
                int _step = ClearStep;
                yield return new WaitForSeconds(0.1f);
                ClearStep = _step + 1;
                if (ClearStep < feetSkinGarbages.Length)
                {
                    InitFeetGarbage(feetSkinGarbages[ClearStep]);
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    //game is over
                    SingletonMono<GameManager>.GetInstance.WinFXExplore();
                    
                    IsOver = true;
                    Debug.Log("脚皮清理完毕");
                    yield return new WaitForSeconds(1);
                    yield break; 
                }
            }
        }
    }
    public float capacity;

    public void Excute()
    {
        // Input is ignored during the guide, after the game ends, and while the touch is over UI.
        if (IsGuidePause||IsOver)
        {
            return;
        }

        if (EventUtil.IsRaycastUI02())
        {
            return;
        }

        Touch[] points= Input.touches;
        
        if (points.Length>0)
        {
            if (points[0].phase == TouchPhase.Began)
            {
                 // Only the first touch is read, and strokes are allowed only in steps 0 and 1.
                 if (ClearStep < 2)
                 {
                     isClearning = true;
                 }
            }
            else if (points[0].phase == TouchPhase.Moved || points[0].phase == TouchPhase.Stationary)
            {
                if (ClearStep < 2)
                {
                    // The tool's screen offset is added, so the hit point, and with it the painted
                    // spot, sits apart from the fingertip.
                    var rayCast =
                        Physics.Raycast(Camera.main.ScreenPointToRay(points[0].position+data.tools[toolIndex].offset),
                            out RaycastHit hit, 1000, raycastLayer);
                    
                    if (rayCast)
                    {
                        // Only during step 0 is the tool model shown and eased 80% of the way to
                        // the hit point each frame.
                        if (ClearStep>=0 &&ClearStep<1)
                        {
                            currentToolModel.SetActive(true);
                        
                            currentToolModel.transform.position = Vector3.Lerp(currentToolModel.transform.position,
                                hit.point, 0.8f);
                        }
                  
                        
                        // In step 0, an upward drag of more than 0.1 pixels this frame pauses the
                        // stroke and its sound, and painting is skipped.
                        if (points[0].deltaPosition.y>0.1 && ClearStep==0)
                        {
                            isClearning = false;
                            SingletonMono<AudioManager>.GetInstance.FX.Stop();
                            return;
                        }
                        isClearning = true;
                        
                        
                        // Starts the sound only when none is playing; step 0 first sets the tool's
                        // clip without looping.
                        if (!SingletonMono<AudioManager>.GetInstance.isPlayFX)
                        {
                            if (ClearStep==0)
                            {
                                SingletonMono<AudioManager>.GetInstance.FX.clip = data.tools[toolIndex].audio;
                                SingletonMono<AudioManager>.GetInstance.FX.loop = false;
                               
                            }
                            SingletonMono<AudioManager>.GetInstance.FX.Play();
                        }
                   
                        // Paints only on colliders tagged for the current step, e.g. FeetSkin0 in
                        // step 0, with the brush centered at the hit UV.
                        if (hit.collider.CompareTag($"FeetSkin{ClearStep}"))
                        {
                            Vector4 drawCenterPos = new Vector4(hit.textureCoord.x, hit.textureCoord.y);
                            Debug.Log(drawCenterPos);
                            paintMat.SetFloat("_Width", paintSize.x);
                            paintMat.SetFloat("_Heigh", paintSize.y);
                            currentRender.material.SetTexture("_Mask", _splatmap);
                            TextureUtil.Draw(drawCenterPos, _splatmap, ref paintMat);
                        }
                    }else
                    {
                        if (ClearStep>=0)
                        {
                            currentToolModel.SetActive(false);
                        }
                     
                    }
        
                    // The effect is created on demand and placed 0.1 units from the hit point
                    // toward the camera. A miss destroys it, and the next hit creates a new one.
                    if (currentFXTrans==null)
                    {
                       currentFXTrans=Instantiate(currentToolInfo.fx).transform;
                    }
                    if (currentFXTrans!=null)
                    {
                        if (rayCast)
                        {
                            currentFXTrans.position = hit.point+(Camera.main.transform.position-hit.point).normalized*0.1f;
                        }
                        else
                        {
                            Destroy(currentFXTrans.gameObject);
                        }
                       
                    }
                }
               
            }
            else  if (points[0].phase == TouchPhase.Ended||points[0].phase == TouchPhase.Canceled)
            {
                SingletonMono<AudioManager>.GetInstance.FX.Stop();
                isClearning = false;
                currentToolModel?.SetActive(false);
                
                if (currentFXTrans!=null)
                {
                    Destroy(currentFXTrans.gameObject);
                }
             
            }
        }
     
        
    }

    /// <summary>
    /// Frees the objects, mask, texture copy and material that Init created, and stops both
    /// coroutines; the effect sound is stopped with looping turned off.
    /// </summary>
    public void Exit()
    {
         if (currentFXTrans!=null)
         {
             Destroy(currentFXTrans.gameObject);
         }

         Destroy(currentToolModel);
         
         Destroy(feetGo);
         ClearStep = 0;
        _splatmap.Release();
        Destroy(_splatmap);
        Destroy(tex2D);
        Destroy(paintMat);
        if (feetSkinAnalysisC!=null)
        {
            StopCoroutine(feetSkinAnalysisC);

        }
        if (vibrateC!=null)
        {
            StopCoroutine(vibrateC);
        }
        UIManager.GetInstance.PopPanel("FeetSkinPanel", UILayer.Bot);
        SingletonMono<AudioManager>.GetInstance.FX.loop = false;
        SingletonMono<AudioManager>.GetInstance.FX.Stop();
    }
} 
