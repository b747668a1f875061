/*
 * While the left mouse button is held, moves a text element to the cursor. The screen point is
 * converted into the canvas's local space and used as the element's anchored position.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalTest : MonoBehaviour
{
    public Canvas canvas;
    private Text uiText;

    public RectTransform canvasRect;
    public RectTransform textRect;
    // Start is called before the first frame update
    void Start()
    {
        uiText = canvas.GetComponentInChildren<Text>();
        canvasRect = canvas.GetComponent<RectTransform>();
        Debug.Log(textRect.anchoredPosition);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Vector2 localPos;

            // A null camera is what Unity expects for a Screen Space Overlay canvas.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, null, out localPos))
            {
                Debug.Log("Setting anchored positiont to: " + localPos.ToString());

                textRect.anchoredPosition = localPos;
            }
        }
    }
}
