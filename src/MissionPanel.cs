/*
 * Lets the player choose one entry of skillerBtn before play. Each button stores its index, and
 * SetSkiller redraws the highlight, portrait, status and dialog from parallel arrays. Confirm pops
 * the panel, switches the GamePlay state machine to Idle and shows an interstitial ad. Back pops
 * the panel and requests WelcomePanel from UIManager.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MissionPanel : BasePanel
{
    [SerializeField]
    private Button backBtn;

    [SerializeField]
    private Button[] skillerBtn;

    [SerializeField]
    private Sprite[] statusSprites;

    [SerializeField]
    private Sprite[] skillersSprite;

    [SerializeField]
    private Sprite skillerSelectSprite;

    [SerializeField]
    private Sprite skillerUnSelectSprite;

    [SerializeField]
    private TextMeshProUGUI dialogText;

    [SerializeField]
    private Image skillerBg;

    [SerializeField]
    private Image skillerStatu;

    [SerializeField]
    private Button confirmBtn;

    private int currentSelectSkiller = 0;


    [SerializeField,Multiline]
    private string[] dialogMsg;

    private void Start()
    {
        dialogText.gameObject.SetActive(false);
        skillerBg.gameObject.SetActive(false);
        dialogText.gameObject.SetActive(false);
        for (int i = 0; i < skillerBtn.Length; i++)
        {
            // Copies the loop variable so each listener keeps its own index.
            int index = i;
            skillerBtn[i].onClick.AddListener(() =>
            {
                currentSelectSkiller = index;
                SetSkiller();
            });
        }
        confirmBtn.onClick.AddListener(() =>
        {
            // currentSelectSkiller starts at 0 and is only set to button indices, so this check
            // passes. The ad below is shown either way.
            if (currentSelectSkiller >= 0)
            {

                Singleton<UIManager>.GetInstance.PopPanel("MissionPanel", UILayer.Bot);
                SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(GamePlayFSM.GameState.Idle);
            }
            ADManager._instance.showInsert();
        });
        // Draws the initial selection, index 0, before any click.
        SetSkiller();
        backBtn.onClick.AddListener(() =>
        {
            Singleton<UIManager>.GetInstance.PopPanel("MissionPanel", UILayer.Bot);
            Singleton<UIManager>.GetInstance.TryGetPanel<WelcomePanel>("WelcomePanel");
        
        });
    }

    /// <summary>
    /// statusSprites, skillersSprite and dialogMsg are indexed by the selected button, so each must
    /// be at least as long as skillerBtn.
    /// </summary>
    void SetSkiller()
    {
        for (int i = 0; i < skillerBtn.Length; i++)
        {
            if (i == currentSelectSkiller)
            {
                skillerBtn[i].image.sprite = skillerSelectSprite;
            }
            else
            {
                skillerBtn[i].image.sprite = skillerUnSelectSprite;
            }
        }
        skillerBg.sprite = skillersSprite[currentSelectSkiller];
        // The background's first child mirrors the same portrait sprite.
        skillerBg.transform.GetChild(0).GetComponent<Image>().sprite = skillerBg.sprite;
        skillerStatu.sprite = statusSprites[currentSelectSkiller];
        dialogText.text = dialogMsg[currentSelectSkiller];
        skillerBg.gameObject.SetActive(true);
        skillerStatu.gameObject.SetActive(true);
        dialogText.gameObject.SetActive(true);
    }


    public override void Show()
    {
        // Slides in from local x 3000 to its placed position over 0.4 s.
        transform.DOLocalMoveX(3000, 0.4f).From();
    }

    public override void Hide()
    {
        transform.DOLocalMoveX(3000, 0.4f);
        // Destroyed after 0.5 s, just after the 0.4 s slide-out ends.
        Destroy(gameObject,0.5f);
    }
}
