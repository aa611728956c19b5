/*
 * NodeCanvas action that renames a DialogueActor, either to the text stored under a key in
 * LanguageLoader.LocalizedTexts or to the key itself. The work runs in a coroutine, but it has no
 * yields before its end, so it completes within the StartCoroutine call from OnExecute.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

// 对象改名
[Category("Dialogue")]
[Description("Change the display name of a DialogueActor, optionally using a localization key.")]
public class ChangeDialogueActorDisplayName : ActionTask
{
    [RequiredField]
    public BBParameter<DialogueActor> targetActor;

    [RequiredField]
    [Tooltip("Localization key or direct name")]
    public BBParameter<string> localizationKey; // 转换为BBParameter<string>以支持黑板变量

    [Tooltip("If true, treat localizationKey as a localization key and try to lookup the localized name")]
    public bool isMultiLanguage = true;

    protected override void OnExecute()
    {
        StartCoroutine(LoadLanguageCoroutine());

    }

    // 我的语言加载器是一个异步加载，所有这里也是
    IEnumerator LoadLanguageCoroutine()
    {
        DialogueActor actor = targetActor.value;
        if (actor == null)
        {
            Debug.LogWarning("ChangeDialogueActorDisplayName: targetActor is null.");
            yield break;
        }

        string key = localizationKey.value;
        // The key is checked in both modes, so an empty value stops the rename even when it would
        // be used as the name directly.
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogWarning("ChangeDialogueActorDisplayName: localizationKey is null or empty.");
            yield break;
        }

        if (isMultiLanguage)
        {
            string localizedName;
            // A missing key logs a warning and leaves the actor's current name unchanged, yet the
            // action still ends.
            if (LanguageLoader.LocalizedTexts.TryGetValue(key, out localizedName))
            {
                actor.name = localizedName;
                EndAction();
            }
            else
            {
                Debug.LogWarning($"Localization key '{key}' not found.");
                EndAction();
            }
        }
        else
        {
            // 如果不使用多语言，则直接使用 key 作为名称
            actor.name = key;
            EndAction();
        }
        yield break;
    }
}
