using UnityEngine;

public abstract class BasePanel : MonoBehaviour
{
    /// <summary>
    /// 显示
    /// </summary>
    public abstract void Show();
    /// <summary>
    /// 隐藏
    /// </summary>
    public abstract void Hide();

    /// <summary>
    /// Optional refresh hook; the base version does nothing.
    /// </summary>
    public virtual void Refrash()
    {

    }
}
