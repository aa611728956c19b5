// GameScene and GameScene2: the saved stage (tag SaveParent, layer 6), the chapter's dialogue (tag DialogueChapter),
// the message window, menu, UIManager panels, video player and the way out of the chapter.
using DefaultNamespace;
using GameProject;
using LoveStoryProject;
using NodeCanvas.DialogueTrees;
using NodeCanvas.DialogueTrees.UI.Examples;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static Build;

internal static class StoryScenes
{
    /// <summary>
    /// Layer given to the background, the chapter title, both actors and the two CG images. The
    /// CgController object itself is left off this layer.
    /// </summary>
    const int SaveLayer = 6;

    /// <summary>
    /// Builds one game scene in a fixed order: camera, saved stage, chapter blackboard and
    /// controller, message window and menu, events, video player, the chapter's exit, and finally
    /// the dialogue graph. The graph comes last because Story.Chapter reads stage.EndingAnim, which
    /// only the chapter branch below sets.
    /// </summary>
    public static void Build(int chapter)
    {
        var cam = Panels.Camera();
        var screenshot = cam.gameObject.AddComponent<Screenshot>();
        var stage = new Stage();
        // Fills the Stage with the actors and animators the story's nodes point at. It returns the
        // CgController so Extras can wire buttons to it.
        var cg = SaveParent(chapter, stage);

        var chapterGo = Go("DialogueChapter");
        // The tag by which the chapter's dialogue object is found.
        chapterGo.tag = "DialogueChapter";
        var bb = chapterGo.AddComponent<Blackboard>();
        // These are the blackboard variables the story's nodes use by name. affection is
        // incremented, isRewrite and hasClear are copied from the global save, and playerName
        // fills the [playerName] bracket.
        bb.AddVariable("IsFirstGame", true);
        bb.AddVariable("playerName", "Sora");
        bb.AddVariable("affection", 0);
        bb.AddVariable("isRewrite", false);
        bb.AddVariable("hasClear", false);
        // The controller gets its graph only at the end of Build.
        var controller = chapterGo.AddComponent<DialogueTreeController>();
        Go("StartPlayTag").AddComponent<StartPlayTag>();
        Go("SaveDataController").AddComponent<SaveDataController>();

        var canvas = Panels.Canvas();
        var dialogue = Ui("Dialogue", canvas, 1920, 1080).AddComponent<DialogueUGUI>();
        var main = Ui("MainGameUI", canvas, 1600, 60, 0, -510).AddComponent<MainGameUI>();
        MessageWindow(dialogue, main);
        Extras(canvas, stage, cg, cam, screenshot);
        var menu = Menu(canvas);
        // The manager built here receives the menu; it is the target of the Backlog and Menu
        // buttons placed on MainGameUI below.
        var ui = Panels.Manager(canvas, menu);
        Button("Backlog", main.transform, "Log", ui, "OpenBacklog", null, 500, 0);
        Button("Menu", main.transform, "Menu", ui, "OpenMenu", null, 700, 0);

        var events = Go("GameEvents");
        // A loader back to StartScene. Its beforeLoad event calls the loader's own OnBackToTitle,
        // and a GameEventListener holds it as titleSceneLoader.
        var toTitle = Add<BlackJumpAndSceneLoader>(events, "LoadName", "StartScene");
        On(toTitle.beforeLoad, toTitle, "OnBackToTitle");
        Add<GameEventListener>(events, "titleSceneLoader", toTitle);

        var video = Go("VideoPlayer");
        video.AddComponent<AudioSource>();
        // The video player gets an AudioSource on the same object and is handed the main camera.
        Add<SimpleVideoPlayer>(video, "videoCamera", cam);

        // The chapter's way out, fired by an animation event the story's last node triggers.
        if (chapter == 1)
        {
            var jump = Go("SceneBlackJump");
            Add<SceneBlackJump>(jump, "SceneNext", "GameScene2", "DayName", "Day2");
            // Chapter 1's exit animator: its ToClear trigger enters a short state whose event
            // calls SceneBlackJump.DoLoad. The target is GameScene2 with the day name Day2.
            stage.EndingAnim = Animator(jump, new RuntimeAnimatorController("Ending")
                .State("Idle", 0).State("ToClear", 0.1f, new[] { "ToClear" }, new[] { "DoLoad" }));
        }
        else
        {
            var end = Go("Ending");
            var loader = Add<BlackJumpAndSceneLoader>(end, "LoadName", "StartScene");
            On(loader.beforeLoad, loader, "OnBackToTitle");
            // Chapter 2's exit animator: ToTitle calls OnButtonClickLoad on a second loader that
            // returns to StartScene.
            stage.EndingAnim = Animator(end, new RuntimeAnimatorController("Ending")
                .State("Idle", 0).State("ToTitle", 0.1f, new[] { "ToTitle" }, new[] { "OnButtonClickLoad" }));
        }
        // Runs only now that every Stage field, EndingAnim included, is set.
        controller.graph = Story.Chapter(chapter, stage);
        Panels.Cursor(canvas);
    }

    /// <summary>The saved stage: everything on layer 6 under the SaveParent is written to and restored from saves.</summary>
    static CgController SaveParent(int chapter, Stage stage)
    {
        // The root carries the SaveParent tag and its own Canvas. Only its children placed on
        // SaveLayer are saved.
        var root = Ui("SaveParent", null, 1920, 1080);
        root.tag = "SaveParent";
        root.AddComponent<Canvas>();

        var bg = Ui("Background", root.transform, 1920, 1080, 0, 0, SaveLayer);
        bg.AddComponent<BackgroundDayTime>();
        bg.AddComponent<DaytimeSet>();
        Add<MoveBackGround>(bg, "maxOffsetX", 20f, "maxOffsetY", 10f);
        // One state per daytime call. The Day trigger's state calls both SetDay and ResetDay.
        // Chapter 1 ends by firing Night here.
        stage.BackgroundAnim = Animator(bg, new RuntimeAnimatorController("Daytime")
            .State("Day", 0)
            .State("Morning", 0.5f, new[] { "Day" }, new[] { "SetDay", "ResetDay" })
            .State("Dusk", 0.5f, new[] { "Dusk" }, new[] { "SetDusk" })
            .State("Night", 0.5f, new[] { "Night" }, new[] { "SetNight" })
            .State("Rain", 0.5f, new[] { "Rain" }, new[] { "SetRainTime" }));
        // Assets.Backgrounds[0] and [1] go to children named Day and Night.
        Go("Day", bg.transform).AddComponent<SpriteRenderer>().sprite = Assets.Backgrounds[0];
        Go("Night", bg.transform).AddComponent<SpriteRenderer>().sprite = Assets.Backgrounds[1];

        // The two actors stand mirrored about the centre, at x -400 and 400. The heroine's
        // dialogue colour starts white, and chapter 1 later changes it to Assets.Pink.
        stage.Heroine = Actor(root.transform, "Heroine", Assets.HeroineSprite, -400, "name_heroine", Color.white);
        var heroine = stage.Heroine.gameObject;
        heroine.AddComponent<SkeletonMecanim>();
        // Every non-idle state returns to Idle. Three Wave states exist because chapter 1 sends
        // its Wave trigger with IsMultipleLanguage set.
        stage.HeroineAnim = Animator(heroine, new RuntimeAnimatorController("Heroine")
            .State("Idle", 0)
            .State("Smile", 1f, new[] { "Smile" }, null, "Idle")
            .State("Wave", 1f, new[] { "Wave" }, null, "Idle")
            .State("Wave_ying", 1f, new[] { "Wave_ying" }, null, "Idle")
            .State("Wave_ri", 1f, new[] { "Wave_ri" }, null, "Idle"));
        // The lower arm bone is created under the upper one, so the upper bone has to exist first.
        // The head, skirt and leg bones hang directly under the heroine.
        var upper = Bone("UpperArm", heroine.transform);
        Add<ArmSwing>(heroine, "upperArmBone", upper, "lowerArmBone", Bone("LowerArm", upper.transform));
        Add<SpinePseudo3DMouseFollow>(heroine, "headBone", Bone("Head", heroine.transform), "skirtBone", Bone("Skirt", heroine.transform),
            "leftLegBone", Bone("LegL", heroine.transform), "rightLegBone", Bone("LegR", heroine.transform));
        stage.Friend = Actor(root.transform, "Friend", Assets.FriendSprite, 400, "name_friend", new Color(0.6f, 0.85f, 1f, 1f));
        // The friend stands greyed out (skeleton tint) until SetAnimatorTrigger fades her back to white.
        stage.Friend.gameObject.AddComponent<SkeletonMecanim>().Skeleton.SetColor(Color.gray);
        // The friend's animator has only Smile, which chapter 1 fires after renaming her.
        stage.FriendAnim = Animator(stage.Friend.gameObject, new RuntimeAnimatorController("Friend")
            .State("Idle", 0).State("Smile", 1f, new[] { "Smile" }, null, "Idle"));

        // On the saved layer, with the text starting empty. The fade key is fade_ch1 for chapter 1
        // and fade_ch2 for any other chapter.
        var title = Ui("ChapterTitle", root.transform, 1200, 120, 0, 300, SaveLayer);
        Add<FadeTextAction>(title, "multipleLanguageShow", chapter == 1 ? "fade_ch1" : "fade_ch2",
            "canvasGroup", title.AddComponent<CanvasGroup>(), "text", Text("Text", title.transform, "", 1200, 120));
        // The Show state calls Show through an animation event; the story fires this trigger at
        // the start of each chapter.
        stage.TitleAnim = Animator(title, new RuntimeAnimatorController("ChapterTitle")
            .State("Idle", 0).State("Show", 0.1f, new[] { "Show" }, new[] { "Show" }, "Idle"));

        // CGs are saved (layer 6); their controller is not, so its animation events never replay on load.
        var cgGo = Ui("CgController", root.transform, 1920, 1080);
        var cg = cgGo.AddComponent<CgController>();
        // Each trigger the chapters use maps to one CgController method with the same effect as
        // Extras' direct buttons, then returns to Idle.
        stage.CgAnim = Animator(cgGo, new RuntimeAnimatorController("Cg")
            .State("Idle", 0)
            .State("ShowCg1", 0.1f, new[] { "ShowCg1" }, new[] { "LoadCg1" }, "Idle")
            .State("HideCg", 0.1f, new[] { "HideCg" }, new[] { "CGEnd" }, "Idle")
            .State("ShowCg2", 0.1f, new[] { "ShowCg2" }, new[] { "LoadCg2NoFade" }, "Idle")
            .State("HideCgNoFade", 0.1f, new[] { "HideCgNoFade" }, new[] { "CGEndNoFade" }, "Idle"));
        cg.Cg1 = Image("CG1", cgGo.transform, Assets.Cg1, 1920, 1080).gameObject;
        cg.Cg2 = Image("CG2", cgGo.transform, Assets.Cg2, 1920, 1080).gameObject;
        // Both CG images are saved with the stage and start hidden.
        foreach (var c in new[] { cg.Cg1, cg.Cg2 })
        {
            c.layer = SaveLayer;
            c.SetActive(false);
        }
        // Listed in the order Cg1, Cg2; the indexed buttons in Extras pass 0 and 1.
        cg.CgGroup = new[] { cg.Cg1, cg.Cg2 };
        return cg;
    }

    static DialogueActor Actor(Transform parent, string name, Sprite sprite, float x, string nameKey, Color color)
    {
        // Every actor is a 600×1000 image at y -40 on the saved layer.
        var img = Image(name, parent, sprite, 600, 1000, x, -40);
        img.gameObject.layer = SaveLayer;
        // The DialogueActor's name key and dialogue colour are given as name and value pairs.
        return Add<DialogueActor>(img.gameObject, "nameKey", nameKey, "_dialogueColor", color);
    }

    static SkeletonUtilityBone Bone(string name, Transform parent) => Go(name, parent).AddComponent<SkeletonUtilityBone>();

    /// <summary>DialogueUGUI's window (name, three subtitle rows), choices, and MainGameUI's toggles and buttons.</summary>
    static void MessageWindow(DialogueUGUI dialogue, MainGameUI main)
    {
        // The window, the line template, the options group and the choice frame all start
        // inactive.
        var window = Ui("Window", dialogue.transform, 1600, 300, 0, -360);
        var name = Text("Name", window.transform, "", 300, 50, -600, 110);
        var lines = Ui("Text", window.transform, 1400, 180, 0, 20);
        var template = Text("Template", lines.transform, "", 1400, 50);
        template.gameObject.SetActive(false);
        // The speech controller gets the line prefab, a line count of 3 and the hidden template.
        var speech = Add<SpeecController>(lines, "TextMeshPrefab", Assets.SpeechLine, "lines", 3, "textMeshTemple", template);
        window.SetActive(false);
        var options = Ui("Options", dialogue.transform, 800, 400, 0, 100);
        options.SetActive(false);
        var frame = Image("ChoiceFrame", dialogue.transform, Assets.ButtonSprite, 900, 450, 0, 100);
        frame.gameObject.SetActive(false);
        dialogue.subtitlesGroup = window.GetComponent<RectTransform>();
        dialogue.actorName = name;
        dialogue.speecController = speech;
        dialogue.optionsGroup = options.GetComponent<RectTransform>();
        dialogue.choiceButtonPrefab = Assets.ChoiceButton.GetComponent<Button>();
        dialogue.choiceFrame = frame.gameObject;
        dialogue.mainGameUI = main;

        // Each toggle's change event is wired to MainGameUI's own handler, which is named as a
        // string.
        main.autoModeToggle = Toggle("Auto", main.transform, "Auto", -700, 0);
        On(main.autoModeToggle.onValueChanged, main, "OnAutoToggleChanged");
        main.skipModeToggle = Toggle("Skip", main.transform, "Skip", -500, 0);
        On(main.skipModeToggle.onValueChanged, main, "OnSkipToggleChanged");
        // The voice replay button starts hidden.
        main.replayVoiceButton = Button("ReplayVoice", main.transform, "♪", main, "ReplayVoice", null, 100, 0);
        main.replayVoiceButton.gameObject.SetActive(false);
        main.closeButton = Button("Close", main.transform, "×", main, "HideMessage", null, 300, 0);
    }

    /// <summary>The menu: SettingController fades it with animation events; its buttons raise game events.</summary>
    static SettingController Menu(Transform canvas)
    {
        var go = Ui("Menu", canvas, 1920, 1080);
        var menu = go.AddComponent<SettingController>();
        // SettingController drives its own animator, built from a fade state set whose events call
        // OnAnimationEnd and PlayEnd.
        menu.anim = Animator(go, FadeStates("MenuFade", "OnAnimationEnd", "PlayEnd", "FadeIn", "FadeOut"));
        var panel = Ui("Panel", go.transform, 600, 800);
        menu.Menu = panel;
        // Each row holds an object name, the game event the button raises, then three labels
        // passed to LocButton.
        string[,] items = { { "Save", "OpenSave", "存档", "Save", "セーブ" }, { "Load", "OpenLoad", "读档", "Load", "ロード" },
            { "Title", "YesNoTitle", "返回标题", "Title", "タイトルへ" }, { "Exit", "YesNoExit", "退出游戏", "Exit", "終了" } };
        // Rows step down 100 from y 300 (Save 300, Load 200, Title 100, Exit 0); Config at -100
        // and Back at -200 continue the same spacing.
        for (int i = 0; i < items.GetLength(0); i++)
        {
            var b = LocButton(items[i, 0], panel.transform, items[i, 2], items[i, 3], items[i, 4], null, null, 0, 300 - i * 100);
            On(b.onClick, Add<GameEventTrigger>(b.gameObject, "EventName", items[i, 1]), "TriggerEvent");
            // Every menu row raises two events per click: its own first, then ButtonClickSe.
            On(b.onClick, Add<GameEventTrigger>(b.gameObject, "EventName", "ButtonClickSe"), "TriggerEvent");
        }
        // Config and Back call SettingController methods directly instead of raising events.
        LocButton("Config", panel.transform, "设置", "Settings", "設定", menu, "OpenSettings", 0, -100);
        LocButton("Back", panel.transform, "返回", "Back", "戻る", menu, "ToggleMenu", 0, -200);
        // The menu starts closed.
        go.SetActive(false);
        return menu;
    }

    /// <summary>Buttons wired to the scene helpers' public methods (CG display, daytime, camera, small effects).</summary>
    static void Extras(Transform canvas, Stage stage, CgController cg, Camera cam, Screenshot screenshot)
    {
        // A column of buttons; y is shared by the local functions below.
        var go = Ui("Extras", canvas, 300, 1000, 820, 0);
        var t = go.transform;
        float y = 480;
        // Each call lowers y by 40 and places the button at the value before that. The first row
        // sits at 480, the second at 440, and so on.
        Button Row(string name)
        {
            y -= 40;
            return Button(name, t, null, null, null, null, 0, y + 40);
        }
        // The optional argument travels as text, as in "1", "0.5" or "3" below.
        void Wire(string name, Object target, string method, string argument = null) => On(Row(name).onClick, target, method, argument);

        Wire("Chapter2", go.AddComponent<SaveBlackBoard>(), "SaveBlackBoard2");
        // The DaytimeSet is found through the background animator's object, where SaveParent added
        // it.
        var daytime = stage.BackgroundAnim.GetComponent<DaytimeSet>();
        Wire("Day", daytime, "SetDay");
        Wire("Dusk", daytime, "SetDusk");
        Wire("Night", daytime, "SetNight");
        Wire("Rain", daytime, "SetRainTime");
        Wire("ResetDay", daytime, "ResetDay");
        Wire("Cg1", cg, "LoadCg1");
        Wire("Cg2", cg, "LoadCg2");
        Wire("Cg2NoFade", cg, "LoadCg2NoFade");
        Wire("CgIndex1", cg, "LoadCgWithIndex", "1");
        Wire("CgIndex0NoFade", cg, "LoadCgWithIndexNoFade", "0");
        // Methods that take two arguments are called from lambdas, since Wire carries only one
        // text argument.
        Row("CgIndex0FadeIn").onClick.AddListener(() => cg.LoadCgWithIndexFadeIn(0, 0.5f));
        Wire("CgEnd", cg, "CGEnd");
        Wire("CgEndNoFade", cg, "CGEndNoFade");
        Wire("CgEndFadeOut", cg, "CGEndFadeOut", "0.5");
        Row("CgIndex1FadeOut").onClick.AddListener(() => cg.CGEndWithIndexFadeOut(1, 0.5f));
        Row("Screenshot").onClick.AddListener(() => screenshot.StartCoroutine(screenshot.GetScreenshot()));
        // Looked up on the camera returned by Panels.Camera.
        Wire("Shake", cam.GetComponent<FixedAspectRatio>(), "DoShakeCamera");
        var stay = Row("Stay");
        On(stay.onClick, stay.gameObject.AddComponent<ButtonTriggerStay>(), "AddTime", "3");
        var next = Row("NextStage");
        On(next.onClick, Add<ButtonTriggerChangeStage>(next.gameObject, "TriggerName", "Stage2"), "OnButtonClick");
        var girl = Image("Girl", t, Assets.HeroineSprite, 60, 100, -200, 0);
        var toggleGirl = Row("ToggleGirl");
        On(toggleGirl.onClick, Add<FirstAnim>(toggleGirl.gameObject, "girl", girl.gameObject), "OnTrigger");
        var bubble = Row("Bubble");
        On(bubble.onClick, bubble.gameObject.AddComponent<DestroyIfGetMessage>(), "GetMessageDestroy");
        Image("Portrait", t, Assets.PortraitSprite, 10, 10, -200, -200).gameObject.AddComponent<ResizableSprite>();
        var loader = Add<SceneLoader>(go, "SceneName", "StartScene");
        Wire("Restart", loader, "RestartThisScene");
        Wire("LoadTitle", loader, "OnClick");
        Wire("Quit", go.AddComponent<QuitGame>(), "QuitGame2");
    }
}
