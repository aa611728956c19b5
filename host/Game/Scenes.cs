// The game's scenes built in code, as the Unity project holds them, and the entry point that boots the game.
//
// Paths a player (or a test) drives, from a scene root. host/Program.cs also takes NAME#N for the N-th (from 0) of
// several children with the same name, e.g. Canvas/Dialogue/Options/ChoiceButton(Clone)#1 for the second choice.
// StartScene
//   Canvas/Warning                      WarningAnim: Space or left click reveals, again plays it out
//   Canvas/Title/StartButton            new game (isRewrite false) -> GameScene
//   Canvas/Title/RewriteButton          shown after a clear (isRewrite true) -> GameScene
//   Canvas/Title/LoadButton | GalleryButton | ConfigButton | ClearAchButton | ExitButton
//   Canvas/Language/Current             opens the picker; Canvas/Language/Dropdown/zh | en | ja pick a language
//   Canvas/ScreenMode/FullScreen | Windowed      resolutionController toggles
//   Canvas/Gallery/Items/CgGalleryItem(Clone)#N tiles; Canvas/Gallery/Back
//   Canvas/Gallery/Viewer/Next | Prev | Close
//   TitleMusic (AudioSource + StartFadeAudio), GameEvents (GameEventListener: ButtonClickSe), Persistent (InstanceTag)
// GameScene, GameScene2 (advance lines with `mouse 0`, `key Space`, `key Return` or `scroll -1`)
//   Canvas/Dialogue/Window/Name, Canvas/Dialogue/Window/Text   the current line
//   Canvas/Dialogue/Options/ChoiceButton(Clone)#N               choices
//     (GameScene2 ends with a line of two pages, a choice that picks its first option after 5 s, one that says its pick)
//   Canvas/MainGameUI/Auto | Skip (toggles), ReplayVoice, Close (hide window), Backlog, Menu
//   Canvas/Menu/Panel/Save | Load | Config | Title | Exit | Back  (Escape toggles the menu)
//   Canvas/Extras/Chapter2 (SaveBlackBoard) | Day | Dusk | Night | Rain | ResetDay (DaytimeSet) | Cg1 | Cg2 | Cg2NoFade |
//     CgIndex1 | CgIndex0NoFade | CgIndex0FadeIn | CgEnd | CgEndNoFade | CgEndFadeOut | CgIndex1FadeOut (CgController) |
//     Screenshot (GameProject.Screenshot) | Shake (FixedAspectRatio) | Stay (ButtonTriggerStay.AddTime 3) |
//     NextStage (ButtonTriggerChangeStage) | ToggleGirl (FirstAnim -> Extras/Girl) | Bubble (DestroyIfGetMessage) |
//     Portrait (ResizableSprite) | Restart (SceneLoader.RestartThisScene) | LoadTitle (SceneLoader.OnClick: StartScene) |
//     Quit (QuitGame.QuitGame2)
//   Saved stage (layer 6 under the root tagged SaveParent): SaveParent/Background, Heroine (bones Head, Skirt, LegL,
//     LegR, UpperArm/LowerArm), Friend, ChapterTitle (FadeTextAction), CgController/CG1 | CG2; DialogueChapter;
//     SceneBlackJump (GameScene) / Ending (GameScene2); VideoPlayer; GameEvents
// Every scene with a UIManager:
//   Canvas/Backlog/Close (wheel up opens, right click closes), Canvas/Backlog/Scroll/Content/BacklogItem(Clone)/Voice
//   Canvas/SaveLoad/Slots/Slot0..7/NoData/Empty | Bottom/Button | Delete, Canvas/SaveLoad/Prev | Next | Back
//   Canvas/Config/MessageSpeed | AutoSpeed | MasterVolume | BgmVolume | SeVolume | VoiceVolume (drag PATH VALUE)
//   Canvas/Config/Language/中文 | English, WindowMode/720p | 900p | 1080p, Fullscreen/Off | On,
//   Canvas/Config/VoiceStop/NextVoice | Click, SkipUnread/Off | On, Canvas/Config/Defaults | Back
//   Canvas/YesNo/Yes | No       (full-screen: while open, pointer commands outside it go nowhere)
// Every scene load by BlackJumpAndSceneLoader / SceneBlackJump: BlackCanvas(Clone)/Black, kept (DontDestroyTag) while it
//   fades out over the new scene
// ClearScene: Canvas/Clear (plays the day's animation, then loads the next scene)
using DefaultNamespace;
using GameProject;
using LoveStoryProject;
using NodeCanvas.Framework;
using ScreenLayout;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

public static class GameHost
{
    /// <summary>Starts the game as the Unity player would: fresh engine state saving under persistentDataPath,
    /// the assets and scenes registered, StartScene loaded and its first half second run.</summary>
    public static void Boot(string persistentDataPath)
    {
        Player.Reset(persistentDataPath);
        // A new player process starts with empty caches; this one may have booted before (tests boot many times).
        ResourcesController.ClearCache();
        Assets.Register();
        Player.RegisterScene("StartScene", StartScene);
        Player.RegisterScene("GameScene", () => StoryScenes.Build(1));
        Player.RegisterScene("GameScene2", () => StoryScenes.Build(2));
        Player.RegisterScene("ClearScene", ClearScene);
        SceneManager.LoadScene("StartScene");
        Player.Step();
        Player.Run(0.5f);
    }

    /// <summary>The persistent managers, made with the first StartScene; they keep themselves across scene loads
    /// (DontDestroyOnLoad in their Awake, or DontDestroyTag).</summary>
    static void Managers()
    {
        if (Object.FindObjectOfType<GameAudioController>(true) != null) return;
        var audio = Go("GameAudioController");
        var music = audio.AddComponent<AudioSource>();
        music.outputAudioMixerGroup = Assets.MusicGroup;
        var sfx = Go("SFX", audio.transform).AddComponent<AudioSource>();
        sfx.outputAudioMixerGroup = Assets.SfxGroup;
        var voice = Go("Voice", audio.transform).AddComponent<AudioSource>();
        voice.outputAudioMixerGroup = Assets.VoiceGroup;
        Add<GameAudioController>(audio, "theAudio", music, "sfxAudio", sfx, "voiceAudio", voice);

        var click = Go("ButtonAudioClick");
        click.AddComponent<AudioSource>();
        Add<ButtonAudioClick>(click, "audioList", List(new ButtonAudio { Name = "Button", clip = Assets.ButtonClip }));

        Go("LanguageLoader").AddComponent<LanguageLoader>();

        var system = Go("SystemSaveDataController");
        var saveData = system.AddComponent<SystemSaveDataController>();
        saveData.historySaveManager = system.AddComponent<HistorySaveManager>();
        Add<AudioSetting>(system, "audioMixer", Assets.Mixer);

        Go("Exit").AddComponent<Exit>();
        Go("SteamManager").AddComponent<SteamManager>();
        var fps = Go("SetFps");
        fps.AddComponent<SetFps>();
        fps.AddComponent<DontDestroyTag>();

        var global = Go("GlobalSave");
        var bb = global.AddComponent<GlobalBlackboard>();
        bb.AddVariable("hasClear", false);
        bb.AddVariable("isRewrite", false);
        global.AddComponent<DontDestroyTag>();
    }

    static void StartScene()
    {
        Managers();
        Panels.Camera();
        Go("AudioLoader").AddComponent<LoadAllAudio>();
        var music = Go("TitleMusic").AddComponent<AudioSource>();
        music.clip = Assets.TitleMusic;
        music.loop = true;
        music.outputAudioMixerGroup = Assets.MusicGroup;
        music.gameObject.AddComponent<StartFadeAudio>();
        music.Play(); // Play On Awake
        Go("GameEvents").AddComponent<GameEventListener>(); // plays ButtonClickSe for the settings' toggles
        Go("Persistent").AddComponent<InstanceTag>();       // each StartScene holds one; only the first is kept
        var canvas = Panels.Canvas();

        var title = Ui("Title", canvas, 1920, 1080).AddComponent<Title>();
        Add<AspectScaleFitter>(title.gameObject, "config", Assets.AspectScale);
        var logo = Image("Logo", title.transform, Assets.TitleLogos[0], 800, 300, 0, 300);
        Add<OnLangaugeHanddle>(logo.gameObject, "sprList", new[]
        {
            new LanguageSprite { choice = LanguageChoice.zh, spr = Assets.TitleLogos[0] },
            new LanguageSprite { choice = LanguageChoice.en, spr = Assets.TitleLogos[1] },
            new LanguageSprite { choice = LanguageChoice.ja, spr = Assets.TitleLogos[2] },
        });
        Add<AspectRectFitter>(logo.gameObject, "setting", new AspectRectSetting
        {
            items = List(new AspectRectSettingItem { aspectRatio = 16f / 9f, x = 0, y = 300 },
                new AspectRectSettingItem { aspectRatio = 16f / 10f, x = 0, y = 340 },
                new AspectRectSettingItem { aspectRatio = 4f / 3f, x = 0, y = 380 })
        });
        logo.gameObject.SetActive(false); // shown when the warning ends

        var start = TitleButton(title.transform, "StartButton", "开始游戏", "New Game", "はじめから", 0, -60, -140);
        On(start.onClick, title, "OnTapStartGame");
        On(start.onClick, Add<BlackJumpAndSceneLoader>(start.gameObject, "LoadName", "GameScene"), "OnButtonClickLoad");
        var rewrite = TitleButton(title.transform, "RewriteButton", "改写", "Rewrite", "書き換え", 0, -60, -60);
        On(rewrite.onClick, title, "OnTapRewrite");
        On(rewrite.onClick, Add<BlackJumpAndSceneLoader>(rewrite.gameObject, "LoadName", "GameScene"), "OnButtonClickLoad");
        rewrite.gameObject.SetActive(false);
        title.rewriteGo = rewrite.gameObject;
        On(TitleButton(title.transform, "LoadButton", "读取存档", "Load", "ロード", 0, -140, -220).onClick, title, "OnTapLoad");
        var gallery = Gallery(canvas);
        On(TitleButton(title.transform, "GalleryButton", "画廊", "Gallery", "ギャラリー", 0, -220, -300).onClick, gallery, "Open");
        var config = TitleButton(title.transform, "ConfigButton", "设置", "Settings", "設定", 0, -300, -380);
        On(TitleButton(title.transform, "ClearAchButton", "清除成就", "Clear Achievements", "実績リセット", 600, -460, -460).onClick, title, "ClearAch");
        var exit = TitleButton(title.transform, "ExitButton", "退出", "Exit", "終了", 0, -380, -460);
        On(exit.onClick, title, "Exit");
        title.exitRectTransform = exit.GetComponent<RectTransform>();

        LanguagePicker(canvas);
        var screenMode = Ui("ScreenMode", canvas, 400, 60, 700, 450).AddComponent<resolutionController>();
        screenMode.fullScreenToggle = Toggle("FullScreen", screenMode.transform, "Full Screen", -100, 0);
        screenMode.windowedToggle = Toggle("Windowed", screenMode.transform, "Windowed", 100, 0);
        screenMode.fullScreenToggle.gameObject.AddComponent<ButtonAnim>();
        screenMode.windowedToggle.gameObject.AddComponent<ButtonAnim>();

        var ui = Panels.Manager(canvas, null);
        On(config.onClick, ui, "OpenSetting");

        var warning = Ui("Warning", canvas, 1920, 1080);
        warning.AddComponent<Image>().sprite = Assets.BlackSprite;
        Animator(warning, new RuntimeAnimatorController("Warning")
            .State("Idle", 0)
            .State("StartWarningAnim", 2f, new[] { "Start" })
            .State("PlayWarning", 1f, new[] { "Play" }, new[] { "SetEnd", "EndPlay" }));
        var notice = Text("Notice", warning.transform, "", 1400, 200);
        Loc(notice, "本作品纯属虚构。", "This story is fiction.", "この物語はフィクションです。");
        notice.gameObject.SetActive(false);
        Add<WarningAnim>(warning, "targetObject", notice.gameObject, "endGameObject", logo.gameObject);
        Panels.Cursor(canvas);
    }

    static Button TitleButton(Transform title, string name, string zh, string en, string ja, float x, float y, float rewriteY)
    {
        var b = LocButton(name, title, zh, en, ja, null, null, x, y);
        Add<PositionModeChange>(b.gameObject, "configs", Positions(new Vector2(x, y), new Vector2(x, rewriteY)));
        return b;
    }

    /// <summary>Language picker: Current opens the dropdown, each LabelClicker picks its language.</summary>
    static void LanguagePicker(Transform canvas)
    {
        var go = Ui("Language", canvas, 300, 60, -750, 450);
        var picker = go.AddComponent<LanguageLabelController>();
        var current = Image("Current", go.transform, Assets.LanguageIcons[0], 120, 50);
        On(current.gameObject.AddComponent<Button>().onClick, picker, "LabelShow");
        var dropdown = Image("Dropdown", go.transform, Assets.ButtonSprite, 160, 200, 0, -130);
        var icon = Image("Icon", dropdown.transform, Assets.CursorSprite, 30, 30, -70, 60);
        string[] names = { "中文", "English", "日本語" };
        for (int i = 0; i < 3; i++)
        {
            var choice = (LanguageChoice)i;
            var label = Image(choice.ToString(), dropdown.transform, Assets.LanguageIcons[i], 120, 50, 0, 60 - i * 60);
            var clicker = Add<LabelClicker>(label.gameObject, "choice", choice, "LabelName", names[i], "SelectedSprite", Assets.LanguageIcons[i]);
            On(label.gameObject.AddComponent<Button>().onClick, clicker, "SelectedSelf");
            Text("Text", label.transform, names[i], 120, 50);
        }
        picker.Label = dropdown;
        picker.SelectedImage = current;
        picker.SelectedIcon = icon;
    }

    static CgGallery Gallery(Transform canvas)
    {
        var go = Ui("Gallery", canvas, 1920, 1080);
        var gallery = go.AddComponent<CgGallery>();
        gallery.canvasGroup = go.AddComponent<CanvasGroup>();
        gallery.itemRoot = Ui("Items", go.transform, 1400, 700);
        gallery.itemPrefab = Assets.GalleryTile;
        LocButton("Back", go.transform, "返回", "Back", "戻る", gallery, "Close", 800, 470);

        var viewerGo = Ui("Viewer", go.transform, 1920, 1080);
        var viewer = viewerGo.AddComponent<CGViewer>();
        viewer.canvasGroup = viewerGo.AddComponent<CanvasGroup>();
        viewer.content = Ui("Content", viewerGo.transform, 1920, 1080).transform;
        viewer.backImage = Image("Back", viewer.content, null, 1920, 1080);
        viewer.foreImage = Image("Fore", viewer.content, null, 1920, 1080);
        Button("Prev", viewerGo.transform, "<", viewer, "Prev", null, -880, 0);
        Button("Next", viewerGo.transform, ">", viewer, "Next", null, 880, 0);
        Button("Close", viewerGo.transform, "×", viewer, "Close", null, 880, 480);
        viewerGo.SetActive(false);
        gallery.cgViewer = viewer;
        go.SetActive(false);
        return gallery;
    }

    /// <summary>Between chapters: ClearSceneData plays the day named by the story, then loads the next scene.</summary>
    static void ClearScene()
    {
        Panels.Camera();
        var canvas = Panels.Canvas();
        var clear = Ui("Clear", canvas, 1920, 1080);
        clear.AddComponent<Image>().sprite = Assets.BlackSprite;
        Animator(clear, new RuntimeAnimatorController("ClearDay")
            .State("Idle", 0)
            .State("Day2", 2f, new[] { "Day2" })
            .State("Day3", 2f, new[] { "Day3" }));
        clear.AddComponent<ClearSceneData>();
        Loc(Text("Label", clear.transform, "", 800, 120), "第二天", "Day 2", "二日目");
    }
}
