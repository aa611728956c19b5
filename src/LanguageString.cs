// The game's own LanguageString (its source is missing; written from its callers).
using System;

/// <summary>
/// 某个语言下显示的文字。
/// </summary>
[Serializable]
public class LanguageString
{
    public LanguageChoice choice;
    public string _String;
}
