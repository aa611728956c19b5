/*
 * Swaps this object's sprite, text and TextMeshPro font to match LanguageLoader.SelectedLanguage,
 * once at Start and again whenever LanguageLoader finishes loading a table. For each target the
 * first list entry whose choice matches wins, and a target with no match keeps its content.
 * onChange is invoked at the end of every refresh so other components can follow.
 */
using NodeCanvas.DialogueTrees;
using RPGTalk;
using RPGTalk.Localization;
using RPGTalk.Saves;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnLangaugeHanddle : MonoBehaviour
{
    public LanguageSprite[] sprList;
    public LanguageString[] StringList;
    public LanguageTextProFont[] textProFontList;
    private Image _image;

    [SerializeField] private Text _text;

    [SerializeField] private TextMeshProUGUI _textPro;
    [SerializeField] private UnityEvent onChange;


    private void Start()
    {
        // The serialized _text and _textPro are kept when set; else whatever is on this same object
        // is used, possibly null.
        _image = GetComponent<Image>();
        if (_text == null) _text = GetComponent<Text>();
        if (_textPro == null) _textPro = GetComponent<TextMeshProUGUI>();
        // Applied once here so the object shows the right language without waiting for the next
        // table load.
        OnChangeLangaugeHanddle();
    }


    /// <summary>
    /// Can run before Start, for example when LanguageLoader reaches an inactive object; then
    /// _image is still null and only the serialized text fields are updated.
    /// </summary>
    public void OnChangeLangaugeHanddle()
    {
        if (_image != null)
        {
            for (int i = 0; i < sprList.Length; i++)
            {
                if (sprList[i].choice == LanguageLoader.SelectedLanguage)
                {
                    if (_image == null)
                    {
                        _image = GetComponent<Image>();
                    }

                    _image.sprite = sprList[i].spr;
                    break;
                }
            }

            // Runs even when no sprite matched, resizing the Image to its current sprite.
            _image.SetNativeSize();
        }

        if (_text != null)
        {
            for (int i = 0; i < StringList.Length; i++)
            {
                if (StringList[i].choice == LanguageLoader.SelectedLanguage)
                {
                    if (_text == null)
                    {
                        _text = GetComponent<Text>();
                    }

                    _text.text = StringList[i]._String;
                    break;
                }
            }
        }

        // Text and TextMeshPro read the same StringList, so both get the same string.
        if (_textPro != null)
        {
            for (int i = 0; i < StringList.Length; i++)
            {
                if (StringList[i].choice == LanguageLoader.SelectedLanguage)
                {
                    if (_textPro == null)
                    {
                        _textPro = GetComponent<TextMeshProUGUI>();
                    }

                    _textPro.text = StringList[i]._String;
                    break;
                }
            }
        }

        // A font entry can set up a TextMeshProUGUI on this object even when none was found in
        // Start; with none at all the font is skipped.
        if (textProFontList != null)
        {
            foreach (var fontElement in textProFontList)
            {
                if (fontElement.choice == LanguageLoader.SelectedLanguage)
                {
                    if (_textPro == null)
                    {
                        _textPro = GetComponent<TextMeshProUGUI>();
                    }

                    if (_textPro == null) break;
                    _textPro.font = fontElement.fontAsset;

                    // The style is replaced, not combined: a non-bold entry sets Normal, which
                    // clears italic or any other style set before.
                    if (fontElement.isBold)
                    {
                        _textPro.fontStyle = FontStyles.Bold;
                    }
                    else
                    {
                        _textPro.fontStyle = FontStyles.Normal;
                    }

                    break;
                }
            }
        }

        // Invoked even when nothing matched.
        onChange?.Invoke();
    }
}
