// The game's own DataChecker (its source is missing; written from its callers).

/// <summary>
/// 存档槽显示用的数据（日期、路径、角色名、最后一句台词）。
/// A struct, so a slot without data holds it as a null DataChecker?.
/// </summary>
public struct DataChecker
{
    public string date;
    public string path;
    public string name;
    public string text;
}
