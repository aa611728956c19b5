// The game's own enums (their source is missing; written from their callers).

/// <summary>
/// 语言选项。名称即 locale 代码（ToString() 直接作为 "zh"/"en"/"ja" 使用），zh 为默认值。
/// </summary>
public enum LanguageChoice
{
    zh = 0,
    en = 1,
    ja = 2
}

/// <summary>
/// 窗口模式。Toggle 0/1/2 对应 720p/900p/1080p，默认 1080p。
/// </summary>
public enum WindowModeType
{
    Window720p = 0,
    Window900p = 1,
    Window1080p = 2,
    Fullscreen = 3
}

/// <summary>
/// 语音停止方式：下一条语音开始时停止，或点击推进时停止。
/// </summary>
public enum VoiceStopType
{
    OnNextVoice = 0,
    OnClick = 1
}

/// <summary>
/// 背景的时间段（白天为默认值，随存档保存）。
/// </summary>
public enum DayTimeSet
{
    DayTime = 0,
    Night = 1,
    Dusk = 2,
    RainTime = 3
}

/// <summary>
/// 标题画面模式：通常 / 通关后的改写模式。
/// </summary>
public enum TitleMode
{
    Normal = 0,
    RewriteMode = 1
}

/// <summary>
/// 鼠标按键，数值与 Input.GetMouseButtonDown 的参数一致（右键 = 1）。
/// </summary>
public enum MouseButton
{
    Right = 1
}
