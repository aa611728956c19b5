/*
 * Drives the language drop-down: Awake marks the label that matches the saved language, and
 * LabelShow opens or closes the list. A chosen label moves the marker, hides the list and stores
 * the choice in PlayerPrefs and in the system save.
 */
using RPGTalk.SaveDataController_Load_Save;
using UnityEngine;
using UnityEngine.UI;

public class LanguageLabelController : MonoBehaviour
{
    public Image Label;
    public Image SelectedImage;
    public Image SelectedIcon;
    
    private LabelClicker selectedLabel;
    private LabelClicker[] labelButtons;
    public void LabelShow()
    {
        Label.gameObject.SetActive(!Label.gameObject.activeSelf);
    }
    private void Awake()
    {
        // Passing true includes inactive labels, so they are found even while the list is closed.
        labelButtons = GetComponentsInChildren<LabelClicker>(true);

        foreach (var label in labelButtons)
        {
            // The language in use is the system save's, read in its controller's Awake.
            if (label.choice == SystemSaveDataController.Instance.LangCode)
            {
                selectedLabel = label;
                SelectedLabel(selectedLabel);
                break;
            }
        }
    }

    public void SelectedLabel(LabelClicker label)
    {
        if (SelectedIcon != null)
        {
            // Only the marker's height changes; x and z stay, so the marker lines up beside the
            // chosen row.
            SelectedIcon.transform.position = new Vector3(SelectedIcon.transform.position.x,label.transform.position.y,SelectedIcon.transform.position.z);
        }

        if (SelectedImage != null&&label.SelectedSprite!=null)
        {
            SelectedImage.sprite = label.SelectedSprite;
        }

        selectedLabel = label;
        
        Label.gameObject.SetActive(false);
    }

    public void OnButtonSelected(LabelClicker label)
    {
        SelectedLabel(label);
        // The enum name is stored, so LanguageChoice.ja is written as "ja", the same form
        // LanguageLoader reads back as a locale code.
        string languageCode = label.choice.ToString();
        PlayerPrefs.SetString("language", languageCode);
        PlayerPrefs.Save();
        LanguageLoader.SelectedLanguage = label.choice;
        Debug.Log("语言设置为: " + languageCode);
      
        SystemSaveDataController.Instance.LangCode = label.choice;
        SystemSaveDataController.Instance.WriteSystemSaveData();
    }
}
