/*
 * Runs a scratching mini-game on a back quad with up to two touches. Each touch whose ray hits
 * backLayer outside UI moves its own tool copy, paints its UV into rt, and stamps a line into the
 * ripple buffer. Moving touches advance currentTime, shown on the panel slider, and once the
 * slider reaches 1, IsOver flips and a charge goes to PayMgr. Every Excute ends with a ripple step
 * that swaps prevRT and currentRT. Init creates the textures, materials and back object and Exit
 * destroys them, so Excute needs Init first.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;


public class ScratchClear : SingletonMono<ScratchClear>,IClearActor
{
    /// <summary>
    /// Loaded in Start; Init and SetTool read its tool entries, so Start must run before them.
    /// </summary>
    [HideInInspector]
    public ScrachData data;
    public int toolIndex;
    /// <summary>
    /// One tool instance per tracked touch, indexed by touch index 0 or 1.
    /// </summary>
    GameObject[] scrachTool = new GameObject[2];
    public LayerMask backLayer;
    public Shader drawLerpShader;
    public Shader drawLineShader;
    public Shader drawRippleShader;
    Material paitMat;
    Material drawLineMat;
    Material drawRippleMat;
    private RenderTexture prevRT;
    private RenderTexture currentRT;
    private RenderTexture rt;
    
    /// <summary>
    /// Sent as the z component of every stamp coordinate to both the paint and the line shader.
    /// </summary>
    [Range(0,1)]
    public float rippleRadius;
    
    /// <summary>
    /// Damping value handed to the ripple shader on every step.
    /// </summary>
    [Range(0,1)]
    public float dampping;

    public GameObject backPrefab;
    GameObject backGo;
    public MeshRenderer backQuad;
    /// <summary>
    /// Touch handling runs only while this is below 1. It becomes 1 when the slider fills, and Exit
    /// resets it to 0.
    /// </summary>
    public int clearStep;
    /// <summary>
    /// Seconds of moving contact, divided by targetTime for the slider; e.g. 5 of 10 shows 0.5.
    /// </summary>
    private float currentTime;
    public float targetTime = 10;
    private void Start()
    {
        data = Singleton<AssetManager>.GetInstance.LoadData<ScrachData>("ScrachData");
    }

    List<int> usedTools = new List<int>();
    /// <summary>
    /// Per-touch normalized movement direction for this frame and the last, compared to replay the
    /// scrape sound on a vertical reversal.
    /// </summary>
    Vector2[] currentDeltaPos = new Vector2[2];
    Vector2[] prevDeltaPos = new Vector2[2];
    bool isOver = false;
    
    public RawImage rawImage;

    /// <summary>
    /// As in the moxibustion actor, a change from false to true queues the recommendation panel and
    /// adds a 200–299 × 1.2–1.6 charge under this service's key; Dictionary.Add needs that key to
    /// be absent.
    /// </summary>
    public bool IsOver
    {
        get => isOver;
        set
        {
            if (isOver != value)
            {
                if (value)
                {
                    TaskUtil.WaitSecondToDo(2, () =>
                    {
                        Singleton<UIManager>.GetInstance.TryGetPanel<RecommendPanel>("RecommendPanel", UILayer.Bot);
                    });
                    var factor = UnityEngine.Random.Range(0.2f, 0.6f);
                    Singleton<PayMgr>.GetInstance.payList.Add("刮痧", UnityEngine.Random.Range(200,300) * (1+factor));
                }

            }

            isOver = value;
        }
    }
    public void Init()
    {
        SingletonMono<AudioManager>.GetInstance.StopBGM();
        IsOver = false;
        if (Singleton<PayMgr>.GetInstance.nextServices.Contains((int)Act.Scrach))
        {
            Singleton<PayMgr>.GetInstance.nextServices.Remove((int)Act.Scrach);    
            usedTools.Clear();
        }
        
        Camera.main.orthographic = false;
        // rt is the single-channel scratched mask. prevRT and currentRT are the two ripple buffers
        // swapped every frame. All three are 100×100 and start as transparent black.
        rt = new RenderTexture(100, 100, 0, RenderTextureFormat.R8);
        prevRT = new RenderTexture(100, 100, 0, RenderTextureFormat.ARGBHalf);
        currentRT = new RenderTexture(100, 100, 0, RenderTextureFormat.ARGBHalf);
        paitMat = new Material(drawLerpShader);
        paitMat.SetColor("_Color",Color.white);
        drawLineMat = new Material(drawLineShader);
        drawRippleMat = new Material(drawRippleShader);
        TextureUtil.SetColor(rt,new Color(0,0,0,0));
        TextureUtil.SetColor(prevRT,new Color(0,0,0,0));
        TextureUtil.SetColor(currentRT,new Color(0,0,0,0));
        // The back object goes under characters[2], matching virtual camera 2, and the renderer of
        // its first child receives both masks.
        backGo = GameObject.Instantiate(backPrefab);
        backGo.transform.SetParent(SingletonMono<GamePlay>.GetInstance.characters[2],false);
        backQuad = backGo.transform.GetChild(0).GetComponent<MeshRenderer>();
        backQuad.material.SetTexture("_Mask",rt);
        backQuad.material.SetTexture("_RippleMask",currentRT);
        CinemachineBrain.SoloCamera = SingletonMono<GamePlay>.GetInstance.virtualCameras[2];
        
        Singleton<UIManager>.GetInstance.TryGetPanel<ScrachPanel>("ScrachPanel",UILayer.Bot);
        SetTool(0);
        foreach (var i in Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.Scrach])
        {
            if (i == 0)
            {
                Singleton<UIManager>.GetInstance.TryGetPanel<SellPanel>("SellPanel",UILayer.Mid).SetInfo((int)Act.Scrach);
                return;
            }
        }
    }
    public void SetTool(int index)
    {
        toolIndex = index;
        if (scrachTool[0])
        {
            Destroy(scrachTool[0]);
        }
        if (scrachTool[1])
        {
            Destroy(scrachTool[1]);
        }

        scrachTool[0] = GameObject.Instantiate(data.tools[toolIndex].model);
        scrachTool[0].SetActive(false);
        scrachTool[1] = GameObject.Instantiate(data.tools[toolIndex].model);
        scrachTool[1].SetActive(false);
        if (!usedTools.Contains(toolIndex))
        {
            usedTools.Add(toolIndex);
            Singleton<PayMgr>.GetInstance.usedTools.Add(data.tools[toolIndex].sprite);
        }
    }

    public void Excute()
    {
        if (!IsOver)
        {
            var touches = Input.touches;
            if (clearStep < 1)
            {
                if (touches.Length > 0)
                {
                    // At most two touches are handled; any beyond index 1 are ignored.
                    for (int i = 0; i < touches.Length && i < 2; i++)
                    {
                        if (Physics.Raycast(
                                Camera.main.ScreenPointToRay(touches[i].position + data.tools[toolIndex].offset),
                                out var hit, 1000, backLayer) && !EventUtil.IsRaycastUI02())
                        {
                            if (touches[i].phase == TouchPhase.Began)
                            {
                                SingletonMono<AudioManager>.GetInstance.PlayFX(data.tools[toolIndex].audio, 1);
                            }
                            if (touches[i].phase == TouchPhase.Moved)
                            {
                                currentDeltaPos[i] = touches[i].deltaPosition.normalized;
                                // A negative product means the vertical direction flipped since
                                // the last frame, e.g. 0.9 × −0.8 < 0, so each stroke reversal
                                // replays the sound.
                                if (currentDeltaPos[i].y*prevDeltaPos[i].y < 0)
                                {
                                    SingletonMono<AudioManager>.GetInstance.PlayFX(data.tools[toolIndex].audio, 1);
                                }
                            }

                            // Zeroing on release means the first move of the next stroke never
                            // counts as a reversal.
                            if (touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled)
                            {
                                prevDeltaPos[i] = Vector2.zero;
                                currentDeltaPos[i] = Vector2.zero;
                            }
                            // The current direction becomes the previous one for the next frame;
                            // during Began or Stationary the last Moved value carries over.
                            prevDeltaPos[i] = currentDeltaPos[i];
                          
                          
                            
                            // With a single touch the second tool is hidden. The i < 2 check below
                            // always holds because of the loop bound.
                            if(touches.Length<2)
                            {
                                scrachTool[1].SetActive(false);
                            }

                            if (i < 2)
                            {
                                scrachTool[i].SetActive(true);
                                scrachTool[i].transform.position =Vector3.Lerp( scrachTool[i].transform.position, hit.point,0.8f);
                                scrachTool[i].transform.up = Vector3.Slerp(scrachTool[i].transform.up, hit.normal,0.6f);
                            }
                            //笔刷用画线
                            var v4 = new Vector4(hit.textureCoord.x, hit.textureCoord.y, rippleRadius, 0);
                            // Paints the UV into rt, then draws the line into a temporary texture
                            // and copies it back, because the line shader reads currentRT as
                            // _SourceTex.
                            TextureUtil.Draw(v4, rt, ref paitMat);
                            drawLineMat.SetTexture("_SourceTex", currentRT);
                            drawLineMat.SetVector("_Coordinate", v4);

                            RenderTexture tempRT = RenderTexture.GetTemporary(100, 100, 0, RenderTextureFormat.ARGBHalf);
                            Graphics.Blit(null, tempRT, drawLineMat);
                            Graphics.Blit(tempRT, currentRT);
                            RenderTexture.ReleaseTemporary(tempRT);


                            // Only moving touches advance the timer, and two moving touches
                            // advance it twice in one frame.
                            if (touches[i].deltaPosition.magnitude > 0)
                            {
                                var panel = Singleton<UIManager>.GetInstance.TryGetPanel<ScrachPanel>("ScrachPanel",UILayer.Bot);
                                // The check comes before the increment, so the round ends on the
                                // first moving frame after the slider reaches 1; clearStep then
                                // blocks further input.
                                if (panel.scrachSlider.value >= 1)
                                {
                                    IsOver = true;
                                    clearStep++;
                                    TaskUtil.WaitSecondToDo(1, () =>
                                    {
                                        SingletonMono<GameManager>.GetInstance.WinFXExplore();
                                        Debug.Log("搓澡完成");
                                    }  );
                                }
                                else
                                {
                                    currentTime+=Time.deltaTime;
                                    panel.scrachSlider.value = currentTime / targetTime;
                                }

                            }
                        }
                        else
                        {
                            // A touch that misses the back or lands on UI hides its tool.
                            scrachTool[i].SetActive(false);
                        }
                    }
                }
                else
                {
                    scrachTool[0].SetActive(false);
                    scrachTool[1].SetActive(false);
                }
            }
        }

        // The ripple step runs every frame, even after IsOver. The shader reads both buffers, the
        // result overwrites prevRT, and the swap makes that the new currentRT, so the quad and
        // rawImage show the newest state.
        drawRippleMat.SetTexture("_PrevTex", prevRT);
        drawRippleMat.SetTexture("_CurrentTex", currentRT);
        drawRippleMat.SetFloat("_Damping", dampping);
        RenderTexture tempRT1 = RenderTexture.GetTemporary(prevRT.width, prevRT.height, 0, RenderTextureFormat.ARGBHalf);
        Graphics.Blit(null, tempRT1, drawRippleMat);
        Graphics.Blit(tempRT1, prevRT);
        var tempRT2 = prevRT;
        prevRT = currentRT;
        currentRT = tempRT2;
        backQuad.material.SetTexture("_RippleMask",currentRT);
        RenderTexture.ReleaseTemporary(tempRT1);
        rawImage.texture = currentRT;
        
    }

    /// <summary>
    /// Releases every texture, material and spawned object, and resets currentTime and clearStep so
    /// the next Init starts with an empty slider; the direction arrays and usedTools keep their
    /// values.
    /// </summary>
    public void Exit()
    {
        rt.Release();
        currentRT.Release();
        prevRT.Release();
        Destroy(rt);
        Destroy(currentRT);
        Destroy(prevRT);
        Destroy(paitMat);
        Destroy(drawLineMat);
        Destroy(drawRippleMat);
        Destroy(scrachTool[0]);
        Destroy(scrachTool[1]);
        Destroy(backGo);
        currentTime = 0;
        Singleton<UIManager>.GetInstance.PopPanel("ScrachPanel",UILayer.Bot);
        clearStep = 0;
        
    }
}
