// The game's own SharedVariable (its source is missing; written from its callers).
using System;

/// <summary>
/// UI 之间共享的状态：跳过、自动播放、存读档画面是否打开。全部默认为 false。
/// </summary>
[Serializable]
public class SharedVariable
{
    public bool IsSkip { get; set; }

    public bool IsAuto { get; set; }

    public bool SaveLoadOpen { get; set; }
}
