// Small helpers the host uses to lay out scene and prefab objects in code, as the Unity editor would hold them.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

internal static class Build
{
    /// <summary>A plain object under parent (or a scene root), on the given layer.</summary>
    public static GameObject Go(string name, Transform parent = null, int layer = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.layer = layer;
        return go;
    }

    /// <summary>A UI object (RectTransform) of size w×h at anchored position (x, y).</summary>
    public static GameObject Ui(string name, Transform parent, float w = 300, float h = 60, float x = 0, float y = 0, int layer = 0)
    {
        var go = Go(name, parent, layer);
        var rt = go.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(w, h);
        rt.anchoredPosition = new Vector2(x, y);
        return go;
    }

    /// <summary>AddComponent, then serialized fields set as name/value pairs.</summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        for (int i = 0; i + 1 < fields.Length; i += 2) Inspector.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    /// <summary>An inspector event entry: target.method, with an optional constant argument.</summary>
    public static void On(UnityEventBase e, Object target, string method, string argument = null)
        => e.AddPersistentListener(target, method, argument);

    public static TextMeshProUGUI Text(string name, Transform parent, string text, float w = 400, float h = 50, float x = 0, float y = 0)
    {
        var t = Ui(name, parent, w, h, x, y).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, Sprite sprite, float w = 100, float h = 100, float x = 0, float y = 0)
    {
        var img = Ui(name, parent, w, h, x, y).AddComponent<Image>();
        img.sprite = sprite;
        return img;
    }

    /// <summary>A button with a "Text" label child (none when label is null), wired to target.method.</summary>
    public static Button Button(string name, Transform parent, string label, Object target = null, string method = null,
        string argument = null, float x = 0, float y = 0)
    {
        var go = Ui(name, parent, 240, 60, x, y);
        go.AddComponent<Image>().sprite = Assets.ButtonSprite;
        var b = go.AddComponent<Button>();
        if (label != null) Text("Text", go.transform, label, 240, 60);
        if (target != null) On(b.onClick, target, method, argument);
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, string label, float x = 0, float y = 0)
    {
        var go = Ui(name, parent, 160, 50, x, y);
        go.AddComponent<Image>().sprite = Assets.ButtonSprite;
        var tg = go.AddComponent<Toggle>();
        Text("Label", go.transform, label, 160, 50);
        return tg;
    }

    public static Slider Slider(string name, Transform parent, Object target, string method, float y)
    {
        var go = Ui(name, parent, 500, 40, 200, y);
        Text("Label", go.transform, name, 300, 40, -420, 0);
        var s = go.AddComponent<Slider>();
        On(s.onValueChanged, target, method);
        return s;
    }

    /// <summary>Gives a TMP label its per-language texts and fonts (OnLangaugeHanddle).</summary>
    public static OnLangaugeHanddle Loc(TMP_Text label, string zh, string en, string ja)
    {
        label.text = zh;
        return Add<OnLangaugeHanddle>(label.gameObject,
            "StringList", new[]
            {
                new LanguageString { choice = LanguageChoice.zh, _String = zh },
                new LanguageString { choice = LanguageChoice.en, _String = en },
                new LanguageString { choice = LanguageChoice.ja, _String = ja },
            },
            "textProFontList", new[]
            {
                new LanguageTextProFont { choice = LanguageChoice.zh, fontAsset = Assets.Fonts[0], isBold = true },
                new LanguageTextProFont { choice = LanguageChoice.en, fontAsset = Assets.Fonts[1], isBold = false },
                new LanguageTextProFont { choice = LanguageChoice.ja, fontAsset = Assets.Fonts[2], isBold = false },
            });
    }

    /// <summary>Button() whose label shows zh and follows the language (Loc).</summary>
    public static Button LocButton(string name, Transform parent, string zh, string en, string ja, Object target = null,
        string method = null, float x = 0, float y = 0)
    {
        var b = Button(name, parent, zh, target, method, null, x, y);
        Loc(Label(b), zh, en, ja);
        return b;
    }

    /// <summary>The label of a button made by Button().</summary>
    public static TextMeshProUGUI Label(Component button) => button.transform.Find("Text").GetComponent<TextMeshProUGUI>();

    public static Animator Animator(GameObject go, RuntimeAnimatorController controller)
    {
        var a = go.AddComponent<Animator>();
        a.runtimeAnimatorController = controller;
        return a;
    }

    /// <summary>Fade-in/out states for Animator.Play("FadeIn"/"FadeOut"), each calling an event at its end.</summary>
    public static RuntimeAnimatorController FadeStates(string name, string fadeInEnd, string fadeOutEnd, string fadeInTrigger = null,
        string fadeOutTrigger = null)
    {
        return new RuntimeAnimatorController(name)
            .State("Hidden", 0)
            .State("FadeIn", 0.3f, fadeInTrigger == null ? null : new[] { fadeInTrigger }, new[] { fadeInEnd }, "Shown")
            .State("Shown", 0)
            .State("FadeOut", 0.3f, fadeOutTrigger == null ? null : new[] { fadeOutTrigger }, new[] { fadeOutEnd }, "Hidden");
    }

    public static PositionConfig[] Positions(Vector2 normal, Vector2 rewrite) => new[]
    {
        new PositionConfig { mode = TitleMode.Normal, position = normal },
        new PositionConfig { mode = TitleMode.RewriteMode, position = rewrite },
    };

    public static List<T> List<T>(params T[] items) => new List<T>(items);
}
