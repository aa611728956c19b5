/*
 * Splits text into the lines TextMeshPro wraps it into, using textMeshTemple as a measuring
 * template. Also manages a column of SpeechControl rows created by Init. Every row method reads
 * myTexts, which stays null until Init has run.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SpeecController : MonoBehaviour
{
    public GameObject TextMeshPrefab;
    public int lines;
    private SpeechControl[] myTexts;


    public TMP_Text textMeshTemple;

    public string[] GetStringLine(string longText)
    {
        // Set the text of the 1st object.
        TMP_Text textMeshPro = textMeshTemple;
        // The template's text is overwritten, replacing whatever it showed before.
        textMeshPro.text = longText;

        // Calculate the text of the 1st object.
        textMeshPro.ForceMeshUpdate();

        // ForceMeshUpdate has just filled textInfo, so lineInfo reflects longText now instead of
        // after the next render.
        TMP_LineInfo[] textInfos = textMeshPro.textInfo.lineInfo;
        int lineCount = textMeshPro.textInfo.lineCount;
        List<string> result = new List<string>();
        for (int i = 0; i < lineCount; i++)
        {
            int firstChar = textInfos[i].firstCharacterIndex;
            int charCount = textInfos[i].characterCount;
            // The bounds check keeps Substring from throwing, and empty lines are dropped.
            if (firstChar >= 0 && firstChar + charCount <= longText.Length && charCount > 0)
            {
                result.Add(longText.Substring(firstChar, charCount));
            }
        }

        // If no line survived but the text is non-empty, the whole text comes back as one line;
        // empty input yields an empty array.
        if (result.Count == 0 && !string.IsNullOrEmpty(longText))
        {
            result.Add(longText);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Taken from the first row, so it needs Init to have run with lines of at least 1.
    /// </summary>
    public float Width => myTexts[0].Width;

    private bool IsInit = false;

    public void Init()
    {
        if (!IsInit)
        {
            IsInit = true;
            // Runs only once; later calls do nothing, so changing lines afterwards creates no
            // rows.
            myTexts = new SpeechControl[lines];
            for (int i = 0; i < lines; i++)
            {
                myTexts[i] = Instantiate(TextMeshPrefab, transform).GetComponent<SpeechControl>();
                // 将myTexts[i]（以下简称myText）向下挪myText高度的i倍
                myTexts[i].tmpGui.rectTransform.localPosition = myTexts[i].tmpGui.rectTransform.localPosition + (Vector3.down * myTexts[i].tmpGui.rectTransform.rect.height * i);
                myTexts[i].gameObject.SetActive(true);
            }
        }
    }

    public float GetPreferredValues(string x)
    {
        // Measures with the first row's font settings and returns only the preferred width.
        return myTexts[0].tmpGui.GetPreferredValues(x).x;
    }


    public void InputTextSetOffset(string[] input2)
    {
        // Only as many rows as both arrays cover are updated; extra strings or rows are left
        // unchanged.
        for (int i = 0; i < Mathf.Min(myTexts.Length, input2.Length); i++)
        {
            myTexts[i].SetOffset(input2[i]);
        }
    }

    public void InputText(string input2, int index)
    {
        myTexts[index].InputText(input2);
    }

    public void ClearInput()
    {
        for (int i = 0; i < myTexts.Length; i++)
        {
            // Only text is cleared; the offsets set by SetOffset stay in place.
            myTexts[i].tmpGui.text = "";
        }
    }

    public void setTextColor(Color color2)
    {
        for (int i = 0; i < myTexts.Length; i++)
        {
            myTexts[i].tmpGui.color = color2;
        }
    }

}
