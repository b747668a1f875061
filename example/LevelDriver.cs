// Example: stands for a scene builder's script that opens the level step strip (placed by
// prefabs/Small.json); it prints which steps are marked yellow.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelDriver : MonoBehaviour
{
    void Start()
    {
        var panel = UIManager.GetInstance.TryGetPanel<LevelPanel>("LevelPanel");
        panel.SetData(SingletonMono<GameManager>.GetInstance.GlobalData.payServiceSprites.Take(3).ToArray());
        panel.SetStep(2);
        Debug.Log("driver: yellow " + string.Join(",", panel.levelInfoUI.transform.Cast<Transform>().Select(t => t.GetChild(0).GetComponent<Image>().color == Color.yellow)));
    }
}
