/*
 * Shows the localized text for TextID on this object's text mesh, set at Start and again whenever
 * the text manager updates all registered instances. The onLocalize hook runs after the lookup and
 * before display, so it can change tempText.
 */
using UnityEngine;

public class TextBehavior:MonoBehaviour
{
    public string TextID;
    public OnLocalize onLocalize;
    tk2dTextMesh textMesh;
    [HideInInspector]
    public string tempText = string.Empty;

    void Awake() {
        // Registered in Awake and removed in OnDestroy.
        TextManager.ListLocalizeText.Add(this);
        textMesh = GetComponent<tk2dTextMesh>();
    }

    void OnDestroy() {
        TextManager.ListLocalizeText.Remove(this);
    }

    void Start() {
        SetLocalizedText();
    }

    public void SetLocalizedText() {
        tempText = Globals.textManager.GetText(TextID);
        if (onLocalize != null) {
            onLocalize(this);
        }

        if (textMesh != null)
            textMesh.text = tempText;
    }
}
