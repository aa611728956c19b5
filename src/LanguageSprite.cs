// The game's own LanguageSprite (its source is missing; written from its callers).
using System;
using UnityEngine;

/// <summary>
/// 某个语言下显示的图片。
/// </summary>
[Serializable]
public class LanguageSprite
{
    public LanguageChoice choice;
    public Sprite spr;
}
