/*
 * When the button is clicked, plays the first clip in uiAudioInfos whose type matches this
 * component's type. Nothing plays if no entry matches.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIAudio : MonoBehaviour
{
    public AudioType type;
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            foreach (var item in SingletonMono<GameManager>.GetInstance.AudioData.uiAudioInfos)
            {
                if(item.type == type)
                {
                    SingletonMono<AudioManager>.GetInstance.PlayFX(item.clip, 1);
                    // Returning stops the search, so later entries with the same type are never
                    // played.
                    return;
                }
            }
        });
    }
}
