/*
 * Represents one language option. Clicking it sends this label, with its LanguageChoice and
 * sprite, to the LanguageLabelController found above it in Start; before Start, or with no such
 * controller, clicks do nothing.
 */
using NodeCanvas.DialogueTrees;
using RPGTalk.Localization;
using RPGTalk.Saves;
using UnityEngine;

public class LabelClicker : MonoBehaviour
{
    public Sprite SelectedSprite;
    public string LabelName;
    public LanguageChoice choice;
    private LanguageLabelController controller;
    private void Start()
    {
        controller = GetComponentInParent<LanguageLabelController>();
    }

    public void SelectedSelf()
    {
        if (controller != null)
        {
            controller.OnButtonSelected(this);
        }
    }

    private void OnDestroy()
    {
        controller = null;
    }
}
