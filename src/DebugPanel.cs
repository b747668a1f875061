/*
 * Debug overlay for jumping between game states. SetState treats its argument as a position in the
 * GamePlayFSM.GameState names and switches the FSM to that state, or shows an error notification.
 * Start makes every enableTrigger follow the pointer while dragged. A click on the first trigger
 * that is not part of a drag toggles the panel's first child.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DebugPanel : BasePanel
{
    public EventTrigger[] enableTrigger;
    GameObject content;
    /// <summary>
    /// 进入状态
    /// </summary>
    public void SetState(int index)
    {
        var names = typeof(GamePlayFSM.GameState).GetEnumNames();
        // The index picks a name by declaration order, for example 4 gives "Cupping". Parsing that
        // name back gives the enum value.
        if (index < names.Length && Enum.TryParse(names[index], out GamePlayFSM.GameState state))
        {
            SingletonMono<GamePlay>.GetInstance.GamePlayFSM.Translate(state);
            return;
        }
        UIManager.NotificationMsg("Erro", null);
    }
    public RawImage rawImage;
    // Start is called before the first frame update
    void Start()
    {
        content = transform.GetChild(0).gameObject;
        foreach (var trigger in enableTrigger)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drag;
            entry.callback.AddListener(o =>
            {
                PointerEventData data = o as PointerEventData;
                trigger.transform.position = data.position;
            });
            trigger.triggers.Add(entry);
        }
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(o =>
            {
                // A click that ends a drag is ignored, so moving the button does not also toggle
                // the content.
                if (!(o as PointerEventData).dragging)
                {
                    // The label is built from the visibility before the toggle below.
                    enableTrigger[0].GetComponentInChildren<TextMeshProUGUI>().text = enableTrigger[0].name + (content.activeSelf ? "On" : "Off");
                    content.SetActive(!content.activeSelf);
                }
            });
            enableTrigger[0].triggers.Add(entry);
        }
    }

    public override void Show()
    {
    }

    public override void Hide()
    {

    }
}
