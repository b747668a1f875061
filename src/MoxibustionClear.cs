/*
 * Runs a touch-driven heating mini-game on a back-skin mesh. Init spawns the candidate points
 * under a character, picks pointCount of them at random, marks their texture coordinates in
 * pointRT, and builds the mask texture, materials, first tool and panels. Each Excute call
 * raycasts touch zero onto skinLayer, moves the tool and effect to the hit, paints the hit UV into
 * maskRT, and drains Progress on the first point within minDistance. When a point's Progress
 * crosses zero, GetCount drops, and at zero IsOver flips and adds a charge to PayMgr. Every Excute
 * ends with a shader pass over maskRT, and Exit destroys what Init built, so Init must run before
 * Excute or Exit.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class MoxibustionClear : SingletonMono<MoxibustionClear>, IClearActor
{

    //可以产生寒气的Layer
    public LayerMask skinLayer;
    
    /// <summary>
    /// Loaded in Start; Init and SetTool read its point prefab, fog effect and tool entries, so
    /// Start has to have run before either of them.
    /// </summary>
    [HideInInspector]
    public MoxibustionData data;
    
    [Header("背部皮肤MeshRender")] 
        public MeshRenderer bodyRender;
    //艾灸点信息
    public List<CouldFog> pointList = new List<CouldFog>();
    /// <summary>
    /// UV of each selected point whose downward probe hit the skin, in pointList order; points
    /// whose probe misses are skipped, so this can be shorter than pointList.
    /// </summary>
    public List<Vector4> pointCoordinates = new List<Vector4>();
    public int getCount = -1;

    [Header("皮肤变色速度,周期正相关")] 
        public float DeltaVolume;

    /// <summary>
    /// World-space distance between the touch hit and a point's transform within which that point
    /// counts as being treated.
    /// </summary>
    [Header("寒气点击检测距离")] 
        public float minDistance = 0.046f;
        /// <summary>
        /// Progress drained per second of contact; e.g. with 0.1, a point starting at Progress 1
        /// needs 10 seconds of touch to reach zero.
        /// </summary>
        public float breakSpeed = 0.1f;

        public int GetCount
        {
            get => getCount;
            set
            {
                getCount = value;
                // Only an exact zero ends the round; Excute decrements once per finished point, so
                // with pointCount 3 the third finished point lands here.
                if(getCount==0)
                {
                    IsOver = true;
                    TaskUtil.WaitSecondToDo(1, () =>
                    {
                        SingletonMono<GameManager>.GetInstance.WinFXExplore();
                    });
                } 
            }
        }

        bool isOver = false;
        public bool IsOver
        {
            get => isOver;
            set
            {
                // Side effects run only on an actual change, so the reset to false in Init or a
                // repeated true adds no second charge.
                if (isOver != value)
                {
                    if (value)
                    {
                        TaskUtil.WaitSecondToDo(2, () =>
                        {
                            Singleton<UIManager>.GetInstance.TryGetPanel<RecommendPanel>("RecommendPanel", UILayer.Bot);
                        });
                        // The charge is a random integer from 200 to 299 scaled by 1.2 to 1.6,
                        // e.g. 250 with factor 0.4 gives 350. Dictionary.Add throws if the key is
                        // already present, so payList must be cleared by PayMgr.ResetServices
                        // between two finished rounds.
                        var factor = UnityEngine.Random.Range(0.2f, 0.6f);
                        Singleton<PayMgr>.GetInstance.payList.Add("艾灸", UnityEngine.Random.Range(200,300) * (1+factor));
                    }
                }
                isOver = value;
            }
        }
        
        /// <summary>
        /// Root instantiated from data.moxibustionPoints in Init; its children are the candidate
        /// spawn points, and Exit destroys it.
        /// </summary>
        [Header("寒气生成点数据")] 
        private Transform content;
        public Transform[] pointTrans;
        /// <summary>
        /// Number of distinct points Init activates; it must not exceed the number of children
        /// under content, otherwise the selection loop in Init cannot finish.
        /// </summary>
        public int pointCount;

        private void Start()
        {
            data = Singleton<AssetManager>.GetInstance.LoadData<MoxibustionData>("MoxibustionData");
        }

        public int toolIndex;
        GameObject currentTool;
        GameObject currentFx;

        /// <summary>
        /// Two prompt timers: index 0 throttles the on-point attitude prompt and index 1 the
        /// heated-skin prompt, each to at most once per attitudeTime seconds.
        /// </summary>
        private float[] attitudeDuration;
        float attitudeTime = 4;
        public void Init()
        {
            SingletonMono<AudioManager>.GetInstance.StopBGM();
            attitudeDuration = new float[2];
            IsOver = false;
            // nextServices holds the service IDs not yet started since PayMgr.ResetServices. Only
            // the first Init after a reset removes this ID and resets the billed tools; later
            // re-entries keep them.
            if (Singleton<PayMgr>.GetInstance.nextServices.Contains((int)Act.Moxibustion))
            {
                Singleton<PayMgr>.GetInstance.nextServices.Remove((int)Act.Moxibustion);    
                // A new visit bills its tools anew.
                usedTools.Clear();
            }
            
            // Switches to a perspective view and solos virtual camera 4, which matches
            // characters[4], the parent of the spawn points below.
            Camera.main.orthographic = false;
            CinemachineBrain.SoloCamera = SingletonMono<GamePlay>.GetInstance.virtualCameras[4];
            // maskRT accumulates treated skin. It is cleared to black here, stamped at touch UVs
            // in Excute, updated by a shader every frame, and bound to the body material as _Mask.
            maskRT = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGBHalf);
            maskRT.Create();
            TextureUtil.SetColor(maskRT,Color.black);
            // pointRT receives only the red markers drawn at the chosen point UVs below, and is
            // shown through _Instruction and the debug panel.
            pointRT = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGBHalf);
            
            moxibustionMat = new Material(drawMoxibustionRTShader);
            moxibustionUpdateMat = new Material(drawMoxibustionRTUpdateShader);
            drawPointMat = new Material(drawPointShader);
            bodyRender.material.SetTexture("_Mask", maskRT);
            bodyRender.material.SetTexture("_Instruction", pointRT);


            // Every child starts hidden and gets its own fog effect, so only the points picked
            // below become visible.
            content = GameObject.Instantiate(data.moxibustionPoints).transform;
            content.SetParent(SingletonMono<GamePlay>.GetInstance.characters[4], false);
            pointTrans = new Transform[content.childCount];
            for (int j = 0; j < content.childCount; j++)
            {
                pointTrans[j] = content.GetChild(j);
                pointTrans[j].gameObject.SetActive(false);
                var fog = GameObject.Instantiate(data.couldFogFX);
                fog.transform.SetParent(pointTrans[j], false);
                fog.transform.localPosition = Vector3.zero;
                fog.transform.localEulerAngles = new Vector3(90,0,0);
                fog.transform.localScale = Vector3.one * 0.5f;
            }

            var list = new List<Transform>(pointTrans);
            // Random draw with rejection: indices are drawn from the full list until pointList
            // holds pointCount distinct points, so a repeated pick just costs another iteration.
            // pointList is expected to be empty here, which Exit ensures.
            while (pointList.Count<pointCount)
            {
                var listIndex = UnityEngine.Random.Range(0, list.Count);
                var po = list[listIndex].GetComponent<CouldFog>();
                if (!pointList.Contains(po))
                {
                    pointList.Add(po);
                    po.gameObject.SetActive(true);
                    // The point's own renderer is hidden, leaving the fog effect and the ring from
                    // its first child, whose _Fill starts at 0.
                    po.GetComponent<MeshRenderer>().enabled = false;
                    po.Play();
                    po.circle = pointTrans[listIndex].GetChild(0).GetComponent<MeshRenderer>();
                    po.circle.material.SetFloat("_Fill", 0);
                }
            }
            foreach (var point in pointList)
            {
                // Probes straight down from each point onto the skin to get its texture
                // coordinate. Unity fills textureCoord only for MeshCollider hits, and a miss
                // leaves that point without a marker or coordinate.
                if (Physics.Raycast(point.transform.position, Vector3.down,out var hitInfo,1000,skinLayer))
                {
                    Vector4 uv = new Vector4(hitInfo.textureCoord.x, hitInfo.textureCoord.y);
                    drawPointMat.SetColor("_Color",Color.red);
                    TextureUtil.Draw(uv, pointRT, ref drawPointMat);
                    
                    pointCoordinates.Add(uv);
                }
            }

            // This only logs; play continues with fewer markers than active points.
            if (pointCoordinates.Count != pointList.Count)
            {
                Debug.LogWarning($"预制点位物理检测不完整.Points:{pointList.Count}|Coordinates:{pointCoordinates.Count}");
            }

            // Going through the property arms the round; a pointCount of 0 would end it at once
            // through the setter.
            GetCount = pointCount;
            Singleton<UIManager>.GetInstance.DebugPanel.rawImage.texture = pointRT;
            Singleton<UIManager>.GetInstance.TryGetPanel<MoxibustionPanel>("MoxibustionPanel",UILayer.Bot);
            // Builds the first tool and effect before any Excute, and bills tool 0 if this visit
            // has not billed it yet.
            SetTool(0);
            // If any entry in this service's gameToolUnlock list equals 0, the sell panel opens
            // once and Init returns.
            foreach (var i in Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.Moxibustion])
            {
                if (i == 0)
                {
                    Singleton<UIManager>.GetInstance.TryGetPanel<SellPanel>("SellPanel",UILayer.Mid).SetInfo((int)Act.Moxibustion);
                    return;
                }
            }
        }
    /// <summary>
    /// Replaces the tool model and effect with hidden new instances from data.tools[index], so
    /// index must lie within data.tools. A tool's sprite goes to PayMgr.usedTools only the first
    /// time its index is used in a visit.
    /// </summary>
    public void SetTool(int index)
    {
        toolIndex = index;
        if (currentTool)
        {
            Destroy(currentTool);
        }
        if (currentFx)
        {
            Destroy(currentFx);
        }

        currentTool = GameObject.Instantiate(data.tools[toolIndex].prefab);
        currentTool.SetActive(false);
        currentFx = GameObject.Instantiate(data.tools[toolIndex].fx);
        currentFx.SetActive(false);
        if (!usedTools.Contains(toolIndex))
        {
            usedTools.Add(toolIndex);
            Singleton<PayMgr>.GetInstance.usedTools.Add(data.tools[toolIndex].sprite);
        }
    }
    public Shader drawMoxibustionRTUpdateShader;
    Material moxibustionUpdateMat;
    public Shader drawMoxibustionRTShader;
    Material moxibustionMat;
    public Shader drawPointShader;
    Material drawPointMat;
    private RenderTexture maskRT;
    private RenderTexture pointRT;
    /// <summary>
    /// Per-frame step that reads only touch zero. Began starts the looping tool audio and shows the
    /// effect when the ray hits skin outside UI. Stationary or Moved moves the tool, paints maskRT
    /// and checks the points. Ended or Canceled stops the audio and hides both objects.
    /// </summary>
    public void Excute()
    {
        if(!IsOver)
        {
            var touches = Input.touches;

            // Both prompt timers advance every frame, touched or not, so the first prompt can fire
            // as soon as attitudeTime has passed since Init.
            attitudeDuration[0] += Time.deltaTime;
            attitudeDuration[1] += Time.deltaTime;
            if (touches.Length > 0)
            {
                if (touches[0].phase == TouchPhase.Began)
                {
                    // The ray starts at the touch position plus the current tool's screen offset,
                    // so every hit is shifted by that offset.
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(touches[0].position + data.tools[toolIndex].offset),
                            out var hit, 1000,skinLayer) && !EventUtil.IsRaycastUI02())
                    {
                        SingletonMono<AudioManager>.GetInstance.FX.clip = data.tools[toolIndex].audio;
                        SingletonMono<AudioManager>.GetInstance.FX.loop = true;
                        SingletonMono<AudioManager>.GetInstance.FX.Play();
                        currentFx.SetActive(true);
                    }
                }
                else if (touches[0].phase == TouchPhase.Stationary ||
                         touches[0].phase == TouchPhase.Moved)
                {
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(touches[0].position + data.tools[toolIndex].offset),
                            out var hit, 1000,skinLayer) && !EventUtil.IsRaycastUI02())
                    {
                        // Restarts the audio when a touch began over UI or off the skin and then
                        // slid onto it, because Began did not start it in that case.
                        if (!SingletonMono<AudioManager>.GetInstance.FX.isPlaying)
                        {
                            SingletonMono<AudioManager>.GetInstance.FX.clip = data.tools[toolIndex].audio;
                            SingletonMono<AudioManager>.GetInstance.FX.loop = true;
                            SingletonMono<AudioManager>.GetInstance.FX.Play();
                        }
                        currentTool.SetActive(true);
                        // Blending toward the hit smooths orientation by 20% and position by 80%
                        // per frame rather than snapping.
                        currentTool.transform.up = Vector3.Lerp(currentTool.transform.up, hit.normal,0.2f);
                        currentTool.transform.position = Vector3.Slerp(currentTool.transform.position, hit.point,0.8f);
                        currentFx.transform.position = hit.point;
                        currentFx.transform.up = Vector3.up;
                        var v4 = new Vector4(hit.textureCoord.x, hit.textureCoord.y);
                        moxibustionMat.SetFloat("_DeltaVolume",DeltaVolume);
                        // Stamps the hit UV into maskRT with the heating shader, whose rate comes
                        // from _DeltaVolume.
                        TextureUtil.Draw(v4,maskRT,ref moxibustionMat);
                        bodyRender.material.SetTexture("_Mask", maskRT);
                        for (int i = 0; i < pointList.Count; i++)
                        {
                            var point = pointList[i];
                            // The loop stops at the first point within range. For each point
                            // before it that is out of range, the mask pixel under the touch is
                            // read back.
                            if (Vector3.Distance(hit.point, point.transform.position) < minDistance)
                            {
                                if (attitudeDuration[0] > attitudeTime)
                                {
                                    attitudeDuration[0] = 0;
                                    Singleton<UIManager>.GetInstance.TryGetPanel<MoxibustionPanel>("MoxibustionPanel",UILayer.Bot).TriggerAttitude(true);
                                }
                                // Progress drops only while positive. E.g. Progress 0.05 with
                                // breakSpeed 0.1 at 60 fps falls about 0.0017 a frame and reaches
                                // zero after about 30 frames, decrementing GetCount once.
                                if(point.Progress>0)
                                {
                                    point.Progress -= Time.deltaTime*breakSpeed;
                                    if (point.Progress <= 0)
                                    {
                                        GetCount--;
                                        // Removal from pointList is queued through TaskUtil, and
                                        // the Progress > 0 guard keeps the finished point from
                                        // decrementing GetCount again in the meantime.
                                        TaskUtil.WaitSecondToDo(2, () =>
                                        {
                                            pointList.Remove(point);
                                        });
                                    }
                                }
                                break;
                                
                            }
                            Color color = ReadMoxibustionPixel(new Vector2(v4.x, v4.y));
                            // A red value above 1 is possible because maskRT is ARGBHalf; skin
                            // heated past 1 raises the second prompt.
                            if (color.r > 1)
                            {
                                if (attitudeDuration[1] > attitudeTime)
                                {
                                    attitudeDuration[1] = 0;
                                    Singleton<UIManager>.GetInstance.TryGetPanel<MoxibustionPanel>("MoxibustionPanel",UILayer.Bot).TriggerAttitude(false);
                                }
                            }
                        }
                    }
                }
                else if (touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled)
                {
                    SingletonMono<AudioManager>.GetInstance.FX.Stop();
                    // Hidden wherever the finger is lifted, on the skin or off it.
                    currentTool.SetActive(false);
                    currentFx.SetActive(false);
                }
            }
        }
        else
        {
            // Checked as engine objects because Excute may run after the tools have been
            // destroyed.
            if (currentTool) currentTool.SetActive(false);
            if (currentFx) currentFx.SetActive(false);
        }

        MoxibustionRTUpdate();
    }

    /// <summary>
    /// Copies the whole maskRT to a Texture2D through TextureUtil on every call, shows it on the
    /// debug panel, and samples the pixel at the UV scaled to pixel coordinates; e.g. UV (0.5,
    /// 0.25) on 512×512 reads pixel (256, 128).
    /// </summary>
    Color ReadMoxibustionPixel(Vector2 pos)
    {
        TextureUtil.RT2Texture2D(maskRT,out var m_Texture2D);
        UIManager.GetInstance.DebugPanel.rawImage.texture = m_Texture2D;
        var newPos = new Vector2Int((int)(m_Texture2D.width*pos.x),(int)(m_Texture2D.height*pos.y));
        Color color = m_Texture2D.GetPixel(newPos.x,newPos.y);
        return color;
    }
    /// <summary>
    /// Tool indices already billed this visit. Init clears it only when the service starts fresh,
    /// so a tool reused across re-entries is billed once.
    /// </summary>
    List<int> usedTools = new List<int>();
    /// <summary>
    /// Runs the update shader over maskRT through a temporary copy so that source and target
    /// differ. It runs on every Excute, including after the round ends.
    /// </summary>
    void MoxibustionRTUpdate()
    {
        moxibustionUpdateMat.SetTexture("_Mask",maskRT);
        RenderTexture tempRT = RenderTexture.GetTemporary(maskRT.width, maskRT.height, maskRT.depth, maskRT.format);
        Graphics.Blit(maskRT,tempRT);
        Graphics.Blit(tempRT,maskRT,moxibustionUpdateMat);
        RenderTexture.ReleaseTemporary(tempRT);
   
    }

    /// <summary>
    /// Releases and destroys everything Init created and empties both point lists so the next Init
    /// starts clean; getCount and usedTools are left as they are.
    /// </summary>
    public void Exit()
    {
        maskRT.Release();
        pointRT.Release();
        Destroy(maskRT);
        Destroy(pointRT);
        Destroy(moxibustionMat);
        Destroy(moxibustionUpdateMat);
        Destroy(drawPointMat);
        Destroy(currentTool);
        Destroy(currentFx);
        Destroy(content.gameObject);
        pointList.Clear();
        pointCoordinates.Clear();
        pointTrans = null;
        SingletonMono<AudioManager>.GetInstance.FX.Stop();
        Singleton<UIManager>.GetInstance.PopPanel("MoxibustionPanel",UILayer.Bot);
    }
}
