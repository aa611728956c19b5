// The game's assets, made in code and registered under their Resources paths: placeholder clips, sprites and video,
// fonts, the audio mixer, CGConfigSo and the prefabs src instantiates (BlackCanvas, backlog row, gallery tile,
// subtitle line, choice button).
using DefaultNamespace;
using LoveStoryProject;
using ScreenLayout;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Video;
using static Build;

/// <summary>
/// Holds every asset Register makes; each field stays null until Register runs, and the Build
/// helpers read ButtonSprite (Button, Toggle) and Fonts (Loc), so Register must come before any
/// scene or prefab that uses them.
/// </summary>
internal static class Assets
{
    public static Sprite ButtonSprite, CursorSprite, HeroineSprite, FriendSprite, PortraitSprite, BlackSprite;
    public static Sprite[] TitleLogos, LanguageIcons, Backgrounds;
    public static Sprite Cg1, Cg2;
    public static TMP_FontAsset[] Fonts;
    public static AudioMixer Mixer;
    public static AudioMixerGroup MusicGroup, SfxGroup, VoiceGroup;
    public static AudioClip ButtonClip, TitleMusic;
    public static AspectScaleConfigSo AspectScale;
    public static GameObject BacklogRow, GalleryTile, SpeechLine, ChoiceButton;
    public static readonly Color Pink = new Color(1f, 0.6f, 0.8f, 1f);

    /// <summary>
    /// The texture is a fixed 4×4, and the requested size goes only into the sprite's rect, e.g.
    /// Sprite("black", 1920, 1080) gives a 1920×1080 rect pivoted at its centre. The sprite gets
    /// the name too, because Register builds CG paths from the sprite's name.
    /// </summary>
    public static Sprite Sprite(string name, float w = 64, float h = 64)
    {
        var tex = new Texture2D(4, 4) { name = name };
        var s = UnityEngine.Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>
    /// The clip is named after the last path segment: "Audio/sfx_chime" at 1.5 s gives "sfx_chime"
    /// with (int)(1.5 × 44100) = 66150 mono samples. A path with no '/' gives LastIndexOf −1, so
    /// the whole path is the name. The clip is registered under the full path.
    /// </summary>
    static AudioClip Clip(string path, float seconds)
    {
        var clip = AudioClip.Create(path.Substring(path.LastIndexOf('/') + 1), (int)(seconds * 44100), 1, 44100, false);
        Player.RegisterAsset(path, clip);
        return clip;
    }

    /// <summary>
    /// The "Voice/" prefix matches the paths Register hands to Player.RegisterAsset for the voice
    /// clips.
    /// </summary>
    public static AudioClip Voice(string name) => Resources.Load<AudioClip>("Voice/" + name);

    /// <summary>
    /// Each call makes new objects and overwrites every field. ButtonSprite and BlackSprite are
    /// assigned before the prefab builders below that read them through Build.Button and
    /// Build.Image.
    /// </summary>
    public static void Register()
    {
        ButtonSprite = Sprite("ui_button", 240, 60);
        CursorSprite = Sprite("cursor_paw", 64, 64);
        HeroineSprite = Sprite("stand_heroine", 600, 1000);
        FriendSprite = Sprite("stand_friend", 600, 1000);
        PortraitSprite = Sprite("portrait_small", 256, 128);
        BlackSprite = Sprite("black", 1920, 1080);
        // Both arrays must stay in zh, en, ja order: StartScene's language picker pairs
        // LanguageIcons[i] with (LanguageChoice)i.
        TitleLogos = new[] { Sprite("title_zh", 800, 300), Sprite("title_en", 900, 300), Sprite("title_ja", 850, 300) };
        LanguageIcons = new[] { Sprite("lang_zh", 120, 50), Sprite("lang_en", 120, 50), Sprite("lang_ja", 120, 50) };
        Backgrounds = new[] { Sprite("bg_street_day", 1920, 1080), Sprite("bg_street_night", 1920, 1080) };
        // Build.Loc takes index 0 for zh, 1 for en and 2 for ja, so fontNames must keep that
        // order.
        Fonts = new TMP_FontAsset[3];
        string[] fontNames = { "NotoSansSC SDF", "Roboto SDF", "NotoSansJP SDF" };
        for (int i = 0; i < 3; i++)
        {
            Fonts[i] = ScriptableObject.CreateInstance<TMP_FontAsset>();
            Fonts[i].name = fontNames[i];
        }

        Mixer = new AudioMixer { name = "MainMixer" };
        MusicGroup = new AudioMixerGroup { name = "Music" };
        SfxGroup = new AudioMixerGroup { name = "SFX" };
        VoiceGroup = new AudioMixerGroup { name = "Voice" };
        // 8820 samples at 44100 Hz is 0.2 s. These two clips are held only in fields and never
        // registered under a path.
        ButtonClip = AudioClip.Create("Button", 8820, 1, 44100, false);
        TitleMusic = AudioClip.Create("bgm_title", 90 * 44100, 1, 44100, false);

        // Music, SFX and voices the story names (Resources/Audio and Resources/Voice).
        Clip("Audio/bgm_morning", 90);
        Clip("Audio/bgm_evening", 90);
        Clip("Audio/sfx_door", 1);
        Clip("Audio/sfx_rain", 4);
        Clip("Audio/sfx_chime", 1.5f);
        Clip("Voice/v_friend_01", 2);
        Clip("Voice/v_heroine_01", 2);
        Clip("Voice/v_heroine_02", 2);
        Player.RegisterAsset("Video/op_movie", new VideoClip("op_movie", 3));

        // CGs: two sets of two images; the gallery unlocks them by sprite name.
        var cgs = new[] { Sprite("cg_01a", 1920, 1080), Sprite("cg_01b", 1920, 1080), Sprite("cg_02a", 1920, 1080), Sprite("cg_02b", 1920, 1080) };
        // Each CG is registered under "CG/" plus its sprite name, e.g. "CG/cg_01a".
        foreach (var cg in cgs) Player.RegisterAsset("CG/" + cg.name, cg);
        // Cg1 and Cg2 are the first image of each set (cg_01a and cg_02a).
        Cg1 = cgs[0];
        Cg2 = cgs[2];
        var config = ScriptableObject.CreateInstance<CGConfigSo>();
        // The entries reuse the same Sprite objects registered under CG/ above. The thumbnails are
        // not registered.
        config.cgList = new[]
        {
            new CgItemData { Name = "Morning", thumbnail = Sprite("cg_01_thumb", 320, 180), images = new[] { cgs[0], cgs[1] } },
            new CgItemData { Name = "Night", thumbnail = Sprite("cg_02_thumb", 320, 180), images = new[] { cgs[2], cgs[3] } },
        };
        Player.RegisterAsset("CGConfigSo", config);

        AspectScale = ScriptableObject.CreateInstance<AspectScaleConfigSo>();
        AspectScale.name = "AspectScaleConfig";
        // Three ratio-to-scale pairs: 16:9 (≈1.778) → 1, 16:10 (1.6) → 0.9, 4:3 (≈1.333) → 0.75.
        AspectScale.items = List(
            new AspectScaleItem { AspectRatio = 16f / 9f, Scale = 1f },
            new AspectScaleItem { AspectRatio = 16f / 10f, Scale = 0.9f },
            new AspectScaleItem { AspectRatio = 4f / 3f, Scale = 0.75f });

        Player.RegisterAsset("BlackCanvas", Player.Prefab("BlackCanvas", root =>
        {
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            root.AddComponent<Canvas>();
            root.AddComponent<DontDestroyTag>(); // the fade goes on over the scene it loads; BlackJump destroys this root
            var black = Image("Black", root.transform, BlackSprite, 1920, 1080);
            // Alpha starts at 0, so a fresh instance covers nothing until its colour is changed.
            black.color = new Color(0, 0, 0, 0);
            Add<BlackJump>(black.gameObject, "duration", 1f);
        }));

        // In the 1400-wide row, the name sits at x −550, the text at x 100 and the voice button at
        // x 650. The button's click is wired persistently to this row's own
        // BacklogItem.OnVoiceButtonClick. Panels.Backlog uses this field as its itemPrefab.
        BacklogRow = Player.Prefab("BacklogItem", root =>
        {
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(1400, 100);
            root.AddComponent<LayoutElement>();
            var item = root.AddComponent<BacklogItem>();
            item.nameLabel = Text("Name", root.transform, "", 300, 50, -550, 0);
            item.textLabel = Text("Text", root.transform, "", 1000, 50, 100, 0);
            item.voiceButton = Button("Voice", root.transform, "▶", item, "OnVoiceButtonClick", null, 650, 0);
        });
        Player.RegisterAsset("Prefabs/BacklogItem", BacklogRow);

        // Title is 40 tall and centred at y −70, so its bottom edge at −90 meets the bottom of the
        // 180-tall tile. Over starts hidden. Empty carries a "?" label.
        GalleryTile = Player.Prefab("CgGalleryItem", root =>
        {
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(320, 180);
            var item = root.AddComponent<CgGalleryItem>();
            item.image = root.AddComponent<Image>();
            item.button = root.AddComponent<Button>();
            item.maskGo = Ui("Mask", root.transform, 320, 180);
            item.overGo = Ui("Over", root.transform, 320, 180);
            item.overGo.SetActive(false);
            item.emptyGo = Ui("Empty", root.transform, 320, 180);
            Text("Text", item.emptyGo.transform, "?", 320, 180);
            item.titleGo = Ui("Title", root.transform, 320, 40, 0, -70);
            item.titleText = Text("Text", item.titleGo.transform, "", 320, 40);
        });
        Player.RegisterAsset("Prefabs/CgGalleryItem", GalleryTile);

        SpeechLine = Player.Prefab("SpeechLine", root =>
        {
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(1400, 50);
            var tmp = root.AddComponent<TextMeshProUGUI>();
            // Width is a float literal and matches the 1400 width of the line's RectTransform.
            Add<SpeechControl>(root, "_tmpGui", tmp, "Width", 1400f);
        });
        Player.RegisterAsset("Prefabs/SpeechLine", SpeechLine);

        // The label child is named "Text", so Build.Label can find it. onClick is left empty here.
        ChoiceButton = Player.Prefab("ChoiceButton", root =>
        {
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 70);
            root.AddComponent<Image>().sprite = ButtonSprite;
            root.AddComponent<Button>();
            Text("Text", root.transform, "", 800, 70);
        });
        Player.RegisterAsset("Prefabs/ChoiceButton", ChoiceButton);
    }
}
