// The game's own LanguageTextProFont (its source is missing; written from its callers).
using System;
using TMPro;

/// <summary>
/// 某个语言下 TextMeshPro 使用的字体，以及是否加粗。
/// </summary>
[Serializable]
public class LanguageTextProFont
{
    public LanguageChoice choice;
    public TMP_FontAsset fontAsset;
    public bool isBold;
}
