/*
 * Builds the cupping tool bar and shows a short-lived reaction image. Show wires the return and
 * setting buttons, then creates one button per tool in the CuppingClear data and greys out and
 * disables a tool when its gameToolUnlock entry for Act.Cupping is 0. Clicking a tool passes its
 * index to CuppingClear.SetTool and highlights that button. The first tool is selected
 * automatically. TriggerAttitude pops in a random positive or negative sprite, holds it for two
 * seconds, then shrinks and fades it, and isTrigger blocks overlapping calls.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CuppingPanel : BasePanel
{
    public Button settingBtn;
    public RectTransform content;
    public GameObject gameToolPrefab;
    public Image attitudeImg;
    public List<Button> btns = new List<Button>();
    public Button returnBtn;
    /// <summary>
    /// True while a reaction is on screen, so a second TriggerAttitude call returns at once.
    /// </summary>
    bool isTrigger;
    public override void Hide()
    {
        // The list is emptied before the object is destroyed, so later code does not keep
        // references to destroyed buttons.
        btns.Clear();
        Destroy(gameObject);
    }

    public override void Show()
    {
        returnBtn.onClick.AddListener(() =>
        {
            SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(GamePlayFSM.GameState.Idle);
        });
        settingBtn.onClick.AddListener(() => Singleton<UIManager>.GetInstance.TryGetPanel<SettingPanel>("SettingPanel", UILayer.Bot));
        for (int i = 0; i < SingletonMono<CuppingClear>.GetInstance.data.tools.Count; ++i)
        {
            var go = Instantiate(gameToolPrefab);
            go.transform.SetParent(content);
            var btn = go.GetComponent<Button>();
            btns.Add(btn);
            go.transform.GetChild(0).GetComponent<Image>().sprite = SingletonMono<CuppingClear>.GetInstance.data.tools[i].sprite;
            // Tool i reads entry i of the cupping row, so the tool list and the unlock row must
            // share the same order and length.
            var isUnLock = Singleton<GameDataManager>.GetInstance.data.gameToolUnlock[(int)Act.Cupping][i] == 0;
            btn.interactable = !isUnLock;
            btn.transform.GetChild(0).GetComponent<Image>().SetGray(isUnLock);
            // The loop variable is copied so that each listener captures its own index rather than
            // the loop's final value.
            int index = i;
            btn.onClick.AddListener(() =>
            {
                Debug.LogFormat("GameTool[{0}]", index);
                SingletonMono<CuppingClear>.GetInstance.SetTool(index);
                // Only the clicked button turns yellow and all others reset to white, so exactly
                // one tool looks selected.
                foreach (var item in btns)
                {
                    if (item == btn)
                    {
                        item.image.color = Color.yellow;
                    }
                    else
                    {
                        item.image.color = Color.white;
                    }
                }
            });
            // Invoking the event directly selects tool 0 at startup, and its listeners run even if
            // that button is not interactable.
            if (i == 0)
            {
                btn.onClick.Invoke();
            }
        }
    }

    [ContextMenu("Attitude")]
    public async void TriggerAttitude(bool isPositive)
    {
        if (isTrigger)
        {
            return;
        }
        isTrigger = true;
        attitudeImg.gameObject.SetActive(true);
        int index;
        Sprite sprite;
        if (isPositive)
        {
            index = Random.Range(0, SingletonMono<GameManager>.GetInstance.GlobalData.positiveAttitudes.Length);
            sprite = SingletonMono<GameManager>.GetInstance.GlobalData.positiveAttitudes[index];
        }
        else
        {
            index = Random.Range(0, SingletonMono<GameManager>.GetInstance.GlobalData.nagtiveAttitudes.Length);
            sprite = SingletonMono<GameManager>.GetInstance.GlobalData.nagtiveAttitudes[index];
        }
        attitudeImg.sprite = sprite;
        // Finishing any running scale or fade first stops an earlier tween from overwriting the
        // reset values set below.
        attitudeImg.transform.DOComplete();
        attitudeImg.DOComplete();
        attitudeImg.color = Color.white;
        attitudeImg.transform.localScale = Vector3.zero;
        attitudeImg.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.InSine);
        await TaskUtil.WaitSecond(2);
        // The panel may be destroyed during the wait, and Unity's null check on the image skips
        // the exit tween in that case.
        if(attitudeImg)
        {
            attitudeImg.transform.DOScale(Vector3.one * 0.5f, 0.2f);
            attitudeImg.DOFade(0, 0.2f);
        }
        isTrigger = false;
    }
}
