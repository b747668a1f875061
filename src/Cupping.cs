using DG.Tweening;
using UnityEngine;

public class Cupping : MonoBehaviour
{
    public bool isPlay = false;
    public GameObject sphere;
    public GameObject fx;
    public bool pushAble = true;
    void Awake()
    {
    }
    //抬起的动画移动到拔火罐
    public void SetAnim()
    {
        sphere.SetActive(true);
    }
    //抬起时生成特效
    public void SetFX()
    {
        // Destroy is scheduled before reparenting; the effect lives 1 s whatever its parent is.
        GameObject fxGo = Instantiate(fx);
        Destroy(fxGo, 1);
        fxGo.transform.SetParent(transform, false);
        fxGo.transform.forward = transform.up;
    }
    /// <summary>
    /// Fire-and-forget. Child layout is fixed: GetChild(0).GetChild(1) is hidden and
    /// GetChild(0).GetChild(0) is lifted 0.3 along up.
    /// </summary>
    public async void SetBroken()
    {
        SetFX();
        transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
        transform.GetChild(0).GetChild(0).DOMove(transform.position + transform.up * 0.3f, 0.2f);
        await TaskUtil.WaitSecond(0.5f);
        // The object may have been destroyed during the 0.5 s wait, for example by
        // CuppingClear.Exit, so the component itself is checked before its gameObject is read.
        if (this)
        {
            gameObject.SetActive(false);
        }
    }
}
