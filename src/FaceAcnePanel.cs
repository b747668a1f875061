/*
 * Minimal panel: Show sends the game back to the Idle state on return, and Hide destroys the
 * panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FaceAcnePanel : BasePanel
{
    public Button returnBtn;
    public override void Hide()
    {
        Destroy(gameObject);
    }

    public override void Show()
    {
        returnBtn.onClick.AddListener(() =>
        {
            SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(GamePlayFSM.GameState.Idle);
        });
    }
}
