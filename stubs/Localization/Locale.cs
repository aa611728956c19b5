// Stand-in for Unity Localization's UnityEngine.Localization.Locale (a language column of the string table file).
namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        public LocaleIdentifier(string code) { Code = code; }
        public string Code { get; }
        public override string ToString() => Code;
    }

    public class Locale
    {
        public Locale(string code) { Identifier = new LocaleIdentifier(code); }
        public LocaleIdentifier Identifier { get; }
        public override string ToString() => Identifier.Code;
    }
}
