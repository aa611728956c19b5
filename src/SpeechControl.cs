/*
 * Represents one text row. SetOffset anchors the rect at its left middle and shifts it so that
 * text of the measured width sits centered within Width, and InputText sets the shown text.
 */
using TMPro;
using UnityEngine;

public class SpeechControl : MonoBehaviour
{
    public TextMeshProUGUI _tmpGui;
    public TextMeshProUGUI tmpGui => _tmpGui;
    public float Width = 3000;

    public float offsetGet;

    public void SetOffset(string text2)
    {
        tmpGui.enableAutoSizing = false;
        tmpGui.extraPadding = false;
        tmpGui.rectTransform.pivot = new Vector2(0, 0.5f);
        tmpGui.rectTransform.anchorMin = new Vector2(0, 0.5f);
        tmpGui.rectTransform.anchorMax = new Vector2(0, 0.5f);
        float preferedWidth;
        // A trailing ideographic full stop is left out of the measurement, so centering uses only
        // the characters before it.
        if (text2.EndsWith("。"))
        {
            string newString = text2.Substring(0, text2.Length - 1);
            preferedWidth = tmpGui.GetPreferredValues(newString).x;
        }
        else
        {
            preferedWidth = tmpGui.GetPreferredValues(text2).x;
        }

        // With Width 3000 and a preferred width of 1200, the offset is 900. Text wider than Width
        // gives a negative offset.
        float offset = (Width - preferedWidth) / 2;
        offsetGet = offset;
        Vector2 currentPos = tmpGui.rectTransform.anchoredPosition;
        tmpGui.rectTransform.anchoredPosition = new Vector2(offset, currentPos.y);
    }

    public void InputText(string text2)
    {
        tmpGui.text = text2;
    }

    public void OnLanguageChanged()
    {
   
    }
}
