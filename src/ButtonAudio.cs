// The game's own ButtonAudio (its source is missing; written from its callers).
using System;
using UnityEngine;

/// <summary>
/// 按钮音效：名称和对应的音频。
/// A struct, so a failed List.Find returns an entry whose clip is null.
/// </summary>
[Serializable]
public struct ButtonAudio
{
    public string Name;
    public AudioClip clip;
}
