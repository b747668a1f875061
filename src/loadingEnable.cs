/*
 * Hides its own GameObject two seconds after Start.
 */
using UnityEngine;

public class loadingEnable : MonoBehaviour
{
    private void Start()
    {
        Invoke(nameof(dispear), 2f);
    }

    void dispear()
    {
        gameObject.SetActive(false);
    }
}
