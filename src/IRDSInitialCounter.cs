/*
 * Sizes and shows or hides a GUIText: font size is baseFontSize scaled by the smaller screen side
 * per 1000 pixels, and during play the material takes fontColor. Hiding a counter that is not
 * active on start also deactivates its GameObject during play.
 */
using UnityEngine;

public class IRDSInitialCounter : MonoBehaviour
{
    public int baseFontSize;
    public Color fontColor;
    private float screenScale;
    public bool ActiveOnStart;
    private GUIText myGuiText;

    void Start()
    {

        myGuiText = GetComponent<GUIText>();

        if (ActiveOnStart)
        {
            activateGUI();

            // e.g. 1920×1080 gives min(1.92, 1.08) = 1.08, so baseFontSize 40 floors to 43.
            screenScale = Mathf.Min(Screen.width / 1000.0f, Screen.height / 1000.0f);

            applyModifications();
        }
        else
        {
            deactivateGUI();
        }

    }
    public void applyModifications()
    {
        applyModifications(Vector2.zero);
    }
    public void applyModifications(Vector2 sceneScreen)
    {
        if (myGuiText == null)
        {
            myGuiText = GetComponent<GUIText>();
        }
       
        if (!Application.isPlaying)
        {
            // In the editor the caller passes the view size; the parameterless overload passes
            // zero, giving a font size of 0.
            screenScale = Mathf.Min(sceneScreen.x / 1000.0f, sceneScreen.y / 1000.0f);
        }
        else
        {
            myGuiText.material.color = fontColor;
        }
        myGuiText.fontSize = Mathf.FloorToInt(baseFontSize*screenScale);
    }


    public void activateGUI()
    {
        if (myGuiText == null)
        {
            myGuiText = GetComponent<GUIText>();
        }
        myGuiText.enabled = true;
    }
    public void deactivateGUI()
    {
        if (myGuiText == null)
        {
            myGuiText = GetComponent<GUIText>();
        }
        myGuiText.enabled = false;
        if (!ActiveOnStart)
        {
            if (Application.isPlaying)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
