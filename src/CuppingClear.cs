/*
 * Runs the cupping activity on character 3. Start loads CuppingData; Init then builds two 512x512
 * render textures, picks cuppingCount random target points from the data's point prefab and marks
 * their skin UVs red in the instruction texture. Excute works from the first touch: a touch that
 * begins on bare skin spawns a cup that follows the finger and, on release, is kept if no placed
 * cup is closer than minDistance; a release on a placed cup pops it and clears a target within
 * cuppingDistance. Once every target is cleared IsOver turns true, and Exit undoes Init.
 */
using Cinemachine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CuppingClear : SingletonMono<CuppingClear>, IClearActor
{
    //目标点
    #region 独立变量
    [Header("火罐最小间距")]
    public float minDistance = 0.046f;
    /// <summary>
    /// A target matches when its stored point lies within this world distance of the skin hit
    /// point, both when a cup is placed and when one is popped.
    /// </summary>
    [Header("火罐拔出检测距离")]
    public float cuppingDistance = 0.06f;
    #endregion
    #region Animation
    [Header("Animation")]
    [Range(0.01f, 5)]
    public float animDuration;
    public Color animColor;
    public Color originColor;
    #endregion
    #region 颜色检测层级
    [Header("拔火物理罐碰撞层")]
    public LayerMask skinLayer;
    public LayerMask cuppingLayer;
    #endregion
    [Header("拔火罐数据")]
    [HideInInspector]
    public CuppingData data;
    /// <summary>
    /// Index into data.tools that picks brush, prefab, offset and sounds; change it through SetTool
    /// so the mask material follows.
    /// </summary>
    public int toolIndex;//管理的工具index
    [Header("拔火罐目标点位置数据")]
    //记录随机点的transform
    Transform content;
    public Transform[] cuppingTrans;
    /// <summary>
    /// Target positions chosen by Init; cuppingCoordinates holds their UVs at the same index while
    /// every downward ray in Init hits, which the warning there checks.
    /// </summary>
    public List<Vector3> cuppingPoints = new List<Vector3>();
    public List<Vector4> cuppingCoordinates = new List<Vector4>();
    [Header("拔火罐数量")]
    public int cuppingCount;
    /// <summary>
    /// Targets still to clear: Init resets it to cuppingCount, and it drops by one for each popped
    /// cup that removes a target.
    /// </summary>
    int getCount;
    Cupping currentCupping;
    private List<Cupping> cuppingsList = new List<Cupping>();
    /// <summary>
    /// Tools already reported to PayMgr.usedTools, so each one is added there once per clearing of
    /// this list.
    /// </summary>
    List<int> usedTools = new List<int>();
    RenderTexture maskRT, instructionMaskRT;

    #region 渲染Shader以及其材质
    [Header("RT绘制shader")]
    public Shader drawCuppingMaskShader;
    public Shader drawInstructionShader;

    Material drawCuppingMaskMat, drawInstructionMat;
    #endregion

    public MeshRenderer meshRenderer;
    Material meshMat;

    bool isOver = false;
    public bool IsOver
    {
        get { return isOver; }
        set {
            if (isOver != value)
            {
                // Only a change from false to true opens the RecommendPanel after 2 s and adds a
                // payment entry. The price is an integer from 200 to 299 times 1 plus a random 0.2
                // to 0.6; for example 250 x 1.4 = 350.
                if (value)
                {
                    TaskUtil.WaitSecondToDo(2, () =>
                    {
                        Singleton<UIManager>.GetInstance.TryGetPanel<RecommendPanel>("RecommendPanel", UILayer.Bot);
                    });
                    var interval = Random.Range(0.2f, 0.6f);
                    //加入结算属性
                    Singleton<PayMgr>.GetInstance.payList.Add("拔火罐", Random.Range(200, 300) * (1 + interval));
                }
            }
            isOver = value;
        }
    }


    void Start()
    {
        data = Singleton<AssetManager>.GetInstance.LoadData<CuppingData>("CuppingData");
        // Saves the material's starting instruction color so that each Init can reset it before
        // restarting the pulse tween.
        originColor = meshRenderer.material.GetColor(Shader.PropertyToID("_InstructionColor"));
    }
    public void Init()
    {
        SingletonMono<AudioManager>.GetInstance.StopBGM();
        IsOver = false;
        // Consumes the queued cupping entry and forgets earlier tools; without it, tools from
        // earlier runs stay recorded and are not reported again.
        if (Singleton<PayMgr>.GetInstance.nextServices.Contains((int)Act.Cupping))
        {
            Singleton<PayMgr>.GetInstance.nextServices.Remove((int)Act.Cupping);
            usedTools.Clear();
        }
        Camera.main.orthographic = false;
        CinemachineBrain.SoloCamera = SingletonMono<GamePlay>.GetInstance.virtualCameras[3];
        //初始化拔火罐贴图Mask和Instruction
        //一张RenderTexture记录拔火罐上色情况，一张Texture检测游戏流程
        maskRT = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGBFloat);
        // maskRT (four float channels) collects the placed cup marks and is shown on the debug
        // panel; instructionMaskRT (one float channel) marks the targets; both start cleared to
        // zero.
        maskRT.Create();
        TextureUtil.SetColor(maskRT, new Color(0, 0, 0, 0));
        instructionMaskRT = new RenderTexture(512, 512, 0, RenderTextureFormat.RFloat);
        instructionMaskRT.Create();
        TextureUtil.SetColor(instructionMaskRT,new Color(0, 0, 0, 0));

        // Both draw materials are created on every Init and destroyed in Exit, so Init and Exit
        // must alternate.
        drawCuppingMaskMat = new Material(drawCuppingMaskShader);
        drawCuppingMaskMat.SetTexture("_Brush", data.tools[toolIndex].brush);
        drawCuppingMaskMat.SetFloat("_Progress", data.tools[toolIndex].brushSize);
        drawInstructionMat = new Material(drawInstructionShader);

        //初始化皮肤Mesh材质
        meshRenderer.material.SetTexture("_Mask", maskRT);
        meshRenderer.material.SetTexture("_Instruction", instructionMaskRT);
        //设置动画
        meshRenderer.material.DOComplete();
        meshRenderer.material.DOKill();
        meshRenderer.material.SetColor(Shader.PropertyToID("_InstructionColor"), originColor);
        meshRenderer.material.DOColor(animColor, Shader.PropertyToID("_InstructionColor"), animDuration)
            .SetLoops(-1, LoopType.Yoyo);


        //实例化拔火罐点位模型

        //记录生成的拔火罐随机目标点



        cuppingsList.Clear();
        cuppingPoints.Clear();
        // The points are read after the prefab is parented to character 3, so they follow that
        // character's transform; the children are hidden and only their positions are used.
        content = Instantiate(data.cuppingPoints).transform;
        content.SetParent(SingletonMono<GamePlay>.GetInstance.characters[3], false);
        cuppingTrans = new Transform[content.childCount];
        for (int i = 0; i < content.childCount; i++)
        {
            cuppingTrans[i] = content.GetChild(i);
            //获取点位子对象并且调成不可见
            cuppingTrans[i].gameObject.SetActive(false);
        }
        List<Transform> list = new List<Transform>();
        list.AddRange(cuppingTrans);
        // Picks without repeats by removing each choice from list, so cuppingCount must be no
        // larger than the child count; for example, 8 children with cuppingCount 3 give three
        // distinct positions.
        while (cuppingPoints.Count < cuppingCount)
        {
            int index = Random.Range(0, list.Count);
            //记录点位的位置
            cuppingPoints.Add(list[index].position);
            list.RemoveAt(index);
        }
        //用随机点位取检测坐标
        foreach (var point in cuppingPoints)
        {
            RaycastHit hit;
            // Each target is projected straight down onto skinLayer within 1000 units.
            // hit.textureCoord is only filled for a MeshCollider, and the resulting UV gets a red
            // dot in the instruction texture.
            if (Physics.Raycast(point, Vector3.down, out hit, 1000,skinLayer))
            {
                Vector4 uv = new Vector4(hit.textureCoord.x, hit.textureCoord.y);
                drawInstructionMat.SetColor("_Color", Color.red);
                //生成instructionMask
                TextureUtil.Draw(uv, instructionMaskRT, ref drawInstructionMat);
                cuppingCoordinates.Add(uv);
            }
        }
        if (cuppingCoordinates.Count != cuppingPoints.Count)
        {
            Debug.LogWarning(string.Format("预制点位物理检测不完整.Points:{0}|Coordinates:{1}", cuppingPoints.Count, cuppingCoordinates.Count));
        }

        getCount = cuppingCount;

        //UI界面
        Singleton<UIManager>.GetInstance.DebugPanel.rawImage.texture = maskRT;
        //Panel的展示要在最后，避免点击效果失误
        Singleton<UIManager>.GetInstance.TryGetPanel<CuppingPanel>("CuppingPanel", UILayer.Bot);
        // SetTool runs after the draw material exists, because it writes the brush into that
        // material.
        SetTool(0);
        //如果有需求解锁则打开
        foreach (int index in Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.Cupping])
        {
            //０是解锁的具体道具代号
            if (index == 0)
            {
                Singleton<UIManager>.GetInstance.TryGetPanel<SellPanel>("SellPanel", UILayer.Mid).SetInfo((int)Act.Cupping);
                break;
            }
        }
    }
    /// <summary>
    /// Refreshes the mask brush and its size for the chosen tool, and reports the tool to PayMgr on
    /// its first use. It needs drawCuppingMaskMat, so it only works after Init.
    /// </summary>
    public void SetTool(int index)
    {
        toolIndex = index;
        drawCuppingMaskMat.SetTexture("_Brush", data.tools[toolIndex].brush);
        drawCuppingMaskMat.SetFloat("_Progress", data.tools[toolIndex].brushSize);
        if (!usedTools.Contains(toolIndex))
        {
            usedTools.Add(toolIndex);
            Singleton<PayMgr>.GetInstance.usedTools.Add(data.tools[toolIndex].sprite);
        }
    }
    public void Excute()
    {
        // Once the last target is cleared, touches are ignored until Init resets IsOver.
        if (IsOver)
        {
            return;
        }
        // Only the first touch is read, and each of its phases is handled on a separate call.
        if (Input.touches.Length > 0)
        {
            var touch = Input.touches[0];
            //touch最开始情况
            if (touch.phase == TouchPhase.Began)
            {
                RaycastHit hit;
                // A cup spawns only when the ray misses every placed cup, hits the skin and the
                // touch is not over UI. The screen point is shifted by the tool's offset, and the
                // skin hit from the second cast places and orients the cup.
                if (!Physics.Raycast(Camera.main.ScreenPointToRay(touch.position + data.tools[toolIndex].offset),
                    out hit, 1000, cuppingLayer)
                    &&
                    Physics.Raycast(Camera.main.ScreenPointToRay(touch.position + data.tools[toolIndex].offset),
                        out hit, 1000, skinLayer) && !EventUtil.IsRaycastUI02(null))
                {
                    currentCupping = Instantiate(data.tools[toolIndex].cuppingPrefab).GetComponent<Cupping>();
                    currentCupping.transform.position = hit.point;
                    currentCupping.transform.up = hit.normal;
                    currentCupping.fx = data.tools[toolIndex].fx;
                }
            }
            //touch移动转场
            else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position + data.tools[toolIndex].offset),
                    out hit, 1000, skinLayer))
                {
                    if (currentCupping)
                    {
                        // Moves the cup 60% of the way to the hit point and turns it 30% toward
                        // the normal on each call, so it trails the finger and settles when the
                        // finger stops.
                        currentCupping.transform.position = Vector3.Lerp(currentCupping.transform.position, hit.point, 0.6f);
                        currentCupping.transform.up = Vector3.Lerp(currentCupping.transform.up, hit.normal, 0.3f);
                    }

                }
            }
            //touch结束转化
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                if (currentCupping)
                {
                    // A release closer than minDistance to any cup in cuppingsList discards the
                    // new cup: with 0.046, a cup 0.03 away is destroyed and one 0.05 away is kept.
                    // Popped cups stay in the list until Exit, so their spots stay blocked.
                    bool isAble = true;
                    foreach (var item in cuppingsList)
                    {
                        float distance = Vector3.Distance(currentCupping.transform.position, item.transform.position);
                        if (distance < minDistance)
                        {
                            isAble = false;
                            Debug.Log(string.Format("distance:{0}", distance));
                            break;
                        }
                    }
                    if (isAble == false)
                    {
                        Destroy(currentCupping.gameObject);
                    }
                    else
                    {
                        //在已生成的拔火罐上方检测世界坐标，重新映射贴图Mask
                        //射线检测的坐标要比火罐的上方远，才能检测到外面
                        //自身物体会检测所有内外的面
                        RaycastHit hit;

                        if (Physics.Raycast(currentCupping.transform.position + currentCupping.transform.up,
                            -currentCupping.transform.up, out hit, 1000, skinLayer))
                        {
                            Vector4 uv = new Vector4(hit.textureCoord.x, hit.textureCoord.y, 0, 0);
                            // Brush and size are set again just before the mark at the UV under
                            // the cup is drawn into maskRT.
                            drawCuppingMaskMat.SetTexture("_Brush", data.tools[toolIndex].brush);
                            drawCuppingMaskMat.SetFloat("_Progress", data.tools[toolIndex].brushSize);
                            TextureUtil.Draw(uv, maskRT, ref drawCuppingMaskMat);
                        }
                        #region 点击检测结果
                        // Placing a cup near a target only picks the positive attitude; the target
                        // stays and getCount is unchanged until that cup is popped.
                        int checkResult = -1;
                        for (int i = 0; i < cuppingPoints.Count; i++)
                        {
                            if (Vector3.Distance(cuppingPoints[i], hit.point) <= cuppingDistance)
                            {
                                checkResult = i;
                                break;
                            }
                        }
                        #endregion
                        #region 看覆盖判断结果，做态度图实现
                        if (checkResult >= 0)
                        {
                            Singleton<UIManager>.GetInstance.TryGetPanel<CuppingPanel>("CuppingPanel", UILayer.Bot).TriggerAttitude(true);
                        }
                        else
                        {
                            Singleton<UIManager>.GetInstance.TryGetPanel<CuppingPanel>("CuppingPanel", UILayer.Bot).TriggerAttitude(false);
                        }
                        #endregion
                        //拔火罐动画
                        currentCupping.SetAnim();
                        currentCupping.SetFX();
                        // Kept cups join cuppingsList, which both the spacing check and Exit use.
                        cuppingsList.Add(currentCupping);
                        SingletonMono<AudioManager>.GetInstance.PlayFX(data.tools[toolIndex].pushAudio, 1);
                    }
                }
                else
                {
                    // Reached when no cup is being dragged, for example after a touch that began
                    // on a placed cup; the pop uses the cupping-layer hit at the release position.
                    RaycastHit hit;
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position + data.tools[toolIndex].offset), out hit, 1000, cuppingLayer)
                        && currentCupping == null)
                    {
                        Vector4 uv = new Vector4(hit.textureCoord.x, hit.textureCoord.y, 0, 0);
                        int checkResult = -1;
                        for (int i = 0; i < cuppingPoints.Count; i++)
                        {
                            if (Vector3.Distance(cuppingPoints[i], hit.point) <= cuppingDistance)
                            {
                                Debug.Log("Draw zero");
                                // Drawing a transparent color at the target's stored UV erases its
                                // instruction mark.
                                drawInstructionMat.SetColor("_Color", new Color(0, 0, 0, 0));
                                TextureUtil.Draw(cuppingCoordinates[i], instructionMaskRT, ref drawInstructionMat);
                                // A cleared target is no longer a target, so it counts once.
                                cuppingPoints.RemoveAt(i);
                                cuppingCoordinates.RemoveAt(i);

                                checkResult = i;
                                break;
                            }
                        }

                        SingletonMono<AudioManager>.GetInstance.PlayFX(data.tools[toolIndex].popAudio, 1);
                        // The hit collider sits two levels below the object that holds Cupping.
                        // Any placed cup pops, but only one near a target lowers the count.
                        hit.transform.parent.parent.GetComponent<Cupping>().SetBroken();
                        if (checkResult >= 0)
                        {
                            Singleton<UIManager>.GetInstance.TryGetPanel<CuppingPanel>("CuppingPanel", UILayer.Bot).TriggerAttitude(true);
                            // Counts down once per target: the target was removed above.
                            getCount--;
                            Debug.Log("剩余：" + getCount);
                            // At zero, IsOver turns true and the win effect plays one second
                            // later.
                            if (getCount <= 0)
                            {
                                IsOver = true;
                                //做个特效
                                TaskUtil.WaitSecondToDo(1, () =>
                                {
                                    SingletonMono<GameManager>.GetInstance.WinFXExplore();
                                    Debug.Log("拔罐完毕" + System.DateTime.Now.Second);
                                });
                            }
                        }
                        else
                        {
                            Singleton<UIManager>.GetInstance.TryGetPanel<CuppingPanel>("CuppingPanel", UILayer.Bot).TriggerAttitude(false);
                        }
                    }
                }
                // Cleared on every release, so each touch starts with no cup being dragged.
                currentCupping = null;
            }
        }
    }
    /// <summary>
    /// Waits 2 s, then moves the GamePlay state machine to Idle.
    /// </summary>
    private async void CuppingEnd()
    {
        await TaskUtil.WaitSecond(2);
        Debug.Log("拔罐完毕等待回调" + System.DateTime.Now.Second);
        SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(GamePlayFSM.GameState.Idle);
    }

    public void Exit()
    {
        // Undoes Init: switches back to virtual camera 0, destroys the placed cups, both draw
        // materials and the point prefab instance, and empties the target lists.
        CinemachineBrain.SoloCamera = SingletonMono<GamePlay>.GetInstance.virtualCameras[0];
        foreach (var item in cuppingsList)
        {
            Destroy(item.gameObject);
        }
        cuppingsList.Clear();
        cuppingPoints.Clear();
        cuppingCoordinates.Clear();
        Destroy(drawCuppingMaskMat);
        Destroy(drawInstructionMat);
        Destroy(content.gameObject);
        // Release frees GPU memory; the RenderTexture objects are destroyed too, as Init makes new ones.
        maskRT.Release();
        instructionMaskRT.Release();
        Destroy(maskRT);
        Destroy(instructionMaskRT);
        // The cupping panel is removed last.
        Singleton<UIManager>.GetInstance.PopPanel("CuppingPanel", UILayer.Bot);
    }
}
