// The pieces every scene's UI shares: camera, event system, canvas, UIManager with its backlog, save/load screen,
// confirmation dialogue and settings panel, and the custom cursor.
using GameProject;
using LoveStoryProject;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Every builder here reads Assets fields, such as BacklogRow, BlackSprite and the fonts through
/// Loc, so Assets.Register must already have run.
/// </summary>
internal static class Panels
{
    /// <summary>
    /// The EventSystem is created alongside the camera. StartScene and ClearScene each call this
    /// once, so each scene gets one camera and one EventSystem.
    /// </summary>
    public static Camera Camera()
    {
        var cam = Go("Main Camera").AddComponent<Camera>();
        cam.gameObject.tag = "MainCamera";
        cam.gameObject.AddComponent<FixedAspectRatio>();
        Go("EventSystem").AddComponent<EventSystem>();
        return cam;
    }

    /// <summary>
    /// The canvas is a scene root sized 1920×1080, and every panel coordinate below is measured in
    /// that space, e.g. the viewer's Next button at x 880 sits near the right edge.
    /// </summary>
    public static Transform Canvas()
    {
        var canvas = Ui("Canvas", null, 1920, 1080);
        canvas.AddComponent<Canvas>();
        return canvas.transform;
    }

    /// <summary>
    /// StartScene calls this after building every other canvas child, so the cursor object comes
    /// last among them.
    /// </summary>
    public static void Cursor(Transform canvas) => Add<SetCursor>(Ui("Cursor", canvas, 1, 1).gameObject, "cursorSprite", Assets.CursorSprite);

    /// <summary>UIManager (a root) and the panels it holds, in draw order: backlog, save/load, settings, yes/no.
    /// The menu (settingController) is made by the caller before this so it draws below them.</summary>
    public static UIManager Manager(Transform canvas, SettingController settingController)
    {
        var ui = Go("UIManager").AddComponent<UIManager>();
        // Each builder appends its panel to the canvas, so the order of these calls is the order
        // of the siblings. Backlog gets ui so its onClose can reach UIManager.OnBacklogClose.
        Inspector.Set(ui, "backlog", Backlog(canvas, ui));
        Inspector.Set(ui, "saveLoad", SaveLoad(canvas));
        Inspector.Set(ui, "config", Config(canvas));
        Inspector.Set(ui, "yesNoDialogue", YesNo(canvas));
        // StartScene passes null here.
        Inspector.Set(ui, "_settingController", settingController);
        return ui;
    }

    /// <summary>
    /// Content shares the scroll area's 1500×800 size. The 20-wide scrollbar at x 760 spans
    /// 750–770, just past the scroll area's right edge at 750. The panel starts inactive.
    /// </summary>
    static Backlog Backlog(Transform canvas, UIManager ui)
    {
        var go = Ui("Backlog", canvas, 1600, 900);
        var backlog = go.AddComponent<Backlog>();
        var scroll = Ui("Scroll", go.transform, 1500, 800).AddComponent<ScrollRect>();
        scroll.content = Ui("Content", scroll.transform, 1500, 800).GetComponent<RectTransform>();
        scroll.verticalScrollbar = Ui("Scrollbar", scroll.transform, 20, 800, 760, 0).AddComponent<Scrollbar>();
        Inspector.Set(backlog, "scrollRect", scroll);
        Inspector.Set(backlog, "itemPrefab", Assets.BacklogRow);
        On(backlog.onClose, ui, "OnBacklogClose");
        LocButton("Close", go.transform, "关闭", "Close", "閉じる", backlog, "Close", 700, 420);
        go.SetActive(false);
        return backlog;
    }

    /// <summary>Save/load screen: 8 slots a page, page buttons, back button; fades by animation events.</summary>
    static DataController SaveLoad(Transform canvas)
    {
        // The CanvasGroup goes on the same object as the fade Animator. Both titles sit at (−600,
        // 400), one on top of the other.
        var go = Ui("SaveLoad", canvas, 1600, 900);
        go.AddComponent<CanvasGroup>();
        var fade = Animator(go, FadeStates("SaveLoadFade", "OnFadeInEnd", "OnFadeOutEnd"));
        var dc = go.AddComponent<DataController>();
        Add<BlackJumpAndSceneLoader>(go, "LoadName", "GameScene");
        var saveTitle = Text("SaveTitle", go.transform, "", 300, 60, -600, 400);
        Loc(saveTitle, "存档", "Save", "セーブ");
        var loadTitle = Text("LoadTitle", go.transform, "", 300, 60, -600, 400);
        Loc(loadTitle, "读档", "Load", "ロード");
        var back = LocButton("Back", go.transform, "返回", "Back", "戻る", dc, "Close", 650, 400);
        var prev = PageButton("Prev", go.transform, "上一页", "Prev", "前へ", dc, "PrevPage", -150);
        var next = PageButton("Next", go.transform, "下一页", "Next", "次へ", dc, "NextPage", 150);
        var slots = Ui("Slots", go.transform, 1500, 700).transform;
        // The slot count comes from pageItemMax as it stands right after AddComponent. Even slots
        // go to x −380 and odd ones to x 380, and rows step down 180 from y 270: slots 0 and 1 at
        // 270, slots 6 and 7 at 270 − 3 × 180 = −270.
        for (int i = 0; i < dc.pageItemMax; i++) Slot(slots, i, i % 2 == 0 ? -380 : 380, 270 - (i / 2) * 180);
        Inspector.Set(dc, "fadeAnimator", fade);
        dc.saveTitle = saveTitle.gameObject;
        dc.loadTitle = loadTitle.gameObject;
        dc.backButton = back;
        dc.prevButton = prev;
        dc.nextButton = next;
        go.SetActive(false);
        return dc;
    }

    /// <summary>
    /// Page buttons share y −400. Each gets a CanvasGroup, ButtonAnim and a hover colour on its
    /// "Text" label.
    /// </summary>
    static Button PageButton(string name, Transform parent, string zh, string en, string ja, Object target, string method, float x)
    {
        var b = LocButton(name, parent, zh, en, ja, target, method, x, -400);
        b.gameObject.AddComponent<CanvasGroup>();
        b.gameObject.AddComponent<ButtonAnim>();
        Add<TMP_HoverColor>(b.gameObject, "text", Label(b));
        return b;
    }

    /// <summary>A save slot: the slot button lives in Bottom (shown when the slot has data), the empty-slot button
    /// in NoData; Delete shows only with data.</summary>
    static void Slot(Transform parent, int i, float x, float y)
    {
        // The number shown is one-based: Slot0 reads "NO. 1".
        var s = Ui("Slot" + i, parent, 700, 160, x, y);
        var dc = s.AddComponent<DataCheck>();
        dc.noText = Text("No", s.transform, "NO. " + (i + 1), 150, 40, -260, 55);
        dc.bottom = Ui("Bottom", s.transform, 700, 160);
        // A null label gives this button no Text child. It and the empty-slot button both call the
        // same DataCheck.OnClick.
        Inspector.Set(dc, "button", Button("Button", dc.bottom.transform, null, dc, "OnClick"));
        dc.thumbnail = Ui("Thumbnail", dc.bottom.transform, 200, 112, -230, -10).AddComponent<RawImage>();
        dc.dayText = Text("Day", dc.bottom.transform, "", 300, 40, 120, 55);
        dc.hourText = Text("Hour", dc.bottom.transform, "", 150, 40, 300, 55);
        dc.contentText = Text("Content", dc.bottom.transform, "", 450, 80, 110, -20);
        dc.noDataBottom = Ui("NoData", s.transform, 700, 160);
        Inspector.Set(dc, "emptyButton", LocButton("Empty", dc.noDataBottom.transform, "空", "Empty", "空き", dc, "OnClick"));
        // Delete hangs directly on the slot, outside both Bottom and NoData.
        Inspector.Set(dc, "deleteButton", LocButton("Delete", s.transform, "删除", "Delete", "削除", dc, "OnTapDelete", 280, -50));
    }

    /// <summary>Settings: sliders write through Config's setters, toggle groups call its On...Changed(int).</summary>
    static Config Config(Transform canvas)
    {
        // Slider handlers are property setter names ("set_MessageSpeed" and so on), registered as
        // persistent listeners. Sliders step down 60 from y 350 to 50, and toggle groups step down
        // 70 from −30 to −310.
        var go = Ui("Config", canvas, 1600, 900);
        var config = go.AddComponent<Config>();
        config.canvasGroup = go.AddComponent<CanvasGroup>();
        Inspector.Set(config, "sliderMessageSpeed", Slider("MessageSpeed", go.transform, config, "set_MessageSpeed", 350));
        Inspector.Set(config, "sliderAutoBrPageSpeed", Slider("AutoSpeed", go.transform, config, "set_AutoBrPageSpeed", 290));
        Inspector.Set(config, "sliderSoundMasterVolume", VolumeSlider("MasterVolume", go.transform, config, "set_SoundMasterVolume", 230));
        Inspector.Set(config, "sliderBgmVolume", VolumeSlider("BgmVolume", go.transform, config, "set_BgmVolume", 170));
        Inspector.Set(config, "sliderSeVolume", VolumeSlider("SeVolume", go.transform, config, "set_SfxVolume", 110));
        Inspector.Set(config, "sliderVoiceVolume", VolumeSlider("VoiceVolume", go.transform, config, "set_VoiceVolume", 50));
        Inspector.Set(config, "languageToggleGroup", Group("Language", go.transform, config, "OnLanguageChanged", -30, "中文", "English"));
        Inspector.Set(config, "windowModeTypeToggleGroup", Group("WindowMode", go.transform, config, "OnWindowModeChanged", -100, "720p", "900p", "1080p"));
        Inspector.Set(config, "fullscreenToggleGroup", Group("Fullscreen", go.transform, config, "OnFullScreenModeChanged", -170, "Off", "On"));
        Inspector.Set(config, "radioButtonsVoiceStopType", Group("VoiceStop", go.transform, config, "OnTapRadioButtonVoiceStopType", -240, "NextVoice", "Click"));
        Inspector.Set(config, "skipUnreadToggleGroup", Group("SkipUnread", go.transform, config, "OnSkipUnreadChanged", -310, "Off", "On"));
        LocButton("Defaults", go.transform, "恢复默认", "Defaults", "初期設定", config, "OnTapDefaults", -200, -400);
        LocButton("Back", go.transform, "返回", "Back", "戻る", config, "OnTapBack", 200, -400);
        go.SetActive(false);
        return config;
    }

    /// <summary>
    /// A volume slider is a plain Slider with OnVolumeChangedPlay added.
    /// </summary>
    static Slider VolumeSlider(string name, Transform parent, Object target, string method, float y)
    {
        var s = Slider(name, parent, target, method, y);
        s.gameObject.AddComponent<OnVolumeChangedPlay>();
        return s;
    }

    /// <summary>
    /// Toggles sit at x −300 + i × 180 (−300, −120, 60 for three labels). They are appended to
    /// group.toggles in label order. Row labels and toggle labels are fixed strings with no
    /// per-language texts.
    /// </summary>
    static HLToggleGroupIndexed Group(string name, Transform parent, Config config, string handler, float y, params string[] labels)
    {
        var go = Ui(name, parent, 900, 50, 200, y);
        Text("Label", go.transform, name, 300, 40, -620, 0);
        var group = go.AddComponent<HLToggleGroupIndexed>();
        for (int i = 0; i < labels.Length; i++)
        {
            var toggle = Toggle(labels[i], go.transform, labels[i], -300 + i * 180, 0);
            // The MMF_Player is added to the toggle itself and handed to ConfigToggle. The
            // selected colour is gold, the normal colour white.
            Add<ConfigToggle>(toggle.gameObject, "textPro", toggle.transform.Find("Label").GetComponent<TMPro.TextMeshProUGUI>(),
                "normalColor", Color.white, "selectColor", new Color(1f, 0.8f, 0.2f, 1f),
                "feedbacks", toggle.gameObject.AddComponent<MMF_Player>());
            group.toggles.Add(toggle);
        }
        // onIndexChanged is wired with no constant argument.
        On(group.onIndexChanged, config, handler);
        return group;
    }

    static YesNoDialogue YesNo(Transform canvas)
    {
        // A full-screen panel: while it is open the pointer reaches nothing under it (host/Program.cs: Covered).
        var go = Ui("YesNo", canvas, 1920, 1080);
        // A black backdrop at alpha 0.5 covers the full 1920×1080.
        var backdrop = go.AddComponent<Image>();
        backdrop.sprite = Assets.BlackSprite;
        backdrop.color = new Color(0, 0, 0, 0.5f);
        var dialog = go.AddComponent<YesNoDialogue>();
        dialog.messageText = Text("Message", go.transform, "", 700, 200, 0, 60);
        // Yes and No get no target here, so their onClick lists start empty.
        dialog.yesButton = LocButton("Yes", go.transform, "是", "Yes", "はい", null, null, -150, -120);
        dialog.noButton = LocButton("No", go.transform, "否", "No", "いいえ", null, null, 150, -120);
        // Unlike the other panels, this one is not deactivated before it is returned.
        return dialog;
    }
}
