// Example: stands for a scene builder's script that exports its UI texts for translation with
// FileManager (placed by prefabs/Lang.json); it prints the font its title got.
using UnityEngine;
using UnityEngine.UI;

public class ExportDriver : MonoBehaviour
{
    void Start() => Invoke(nameof(Go), 0.1f);
    void Go()
    {
        FileManager.addRootText(gameObject);
        FileManager.partText(gameObject);
        Debug.Log("driver: title font " + transform.Find("Title").GetComponent<Text>().font?.name);
    }
}
