// Rules and error paths the jobs rest on, driven through the game's own classes in the booted scenes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DefaultNamespace;
using LoveStoryProject;
using MoreMountains.Tools;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>A choice condition that never holds and counts its checks.</summary>
public class RuleNever : ConditionTask
{
    public int checks;
    protected override bool OnCheck() { checks++; return false; }
}

public class RuleTests : GameTest
{
    static bool Logged(string text) => Player.Log.Any(l => l.Contains(text));

    static DialogueTreeController NewController(DialogueTree tree)
    {
        var ctrl = new GameObject("RuleTree").AddComponent<DialogueTreeController>();
        ctrl.graph = tree;
        return ctrl;
    }

    [Fact]
    public void SaveMethodsRoundTripWithTheControllersChoice()
    {
        Player.Step(); // the game's calls below then run on its main-loop context, as inside a frame
        var sys = SystemSaveDataController.Instance;
        var history = sys.historySaveManager;
        var init = typeof(SystemSaveDataController).GetMethod("InitializeSaveLoadMethod", BindingFlags.Instance | BindingFlags.NonPublic);
        float speed = 0.1f;
        foreach (MMSaveLoadManagerMethods method in Enum.GetValues(typeof(MMSaveLoadManagerMethods)))
        {
            sys.SaveLoadMethod = method;
            sys.EncryptionKey = "key-" + method;
            init.Invoke(sys, null);

            speed += 0.1f;
            sys.MessageSpeed = speed;
            sys.WriteSystemSaveData();
            sys.ReadSystemSaveData();
            Assert.Equal(speed, sys.SaveData.messageSpeed);
            string file = File.ReadAllText(sys.SavePath);
            Assert.Equal((method == MMSaveLoadManagerMethods.Json, method is MMSaveLoadManagerMethods.Json or MMSaveLoadManagerMethods.Binary),
                (file.StartsWith("{"), file.Contains("messageSpeed")));

            var save = new SaveData { SceneName = "GameScene2", currentNodeName = "node-" + method, SFXLoop = true };
            save.sceneObjectStates.Add(new GameObjectState { objectName = "Heroine", isActive = true, actorColor = new SerializableColor(Color.red) });
            MMSaveLoadManager.Save(save, "saveData3", "SaveData");
            var back = (SaveData)MMSaveLoadManager.Load(typeof(SaveData), "saveData3", "SaveData");
            Assert.Equal(("GameScene2", "node-" + method, true), (back.SceneName, back.currentNodeName, back.SFXLoop));
            Assert.Equal("Heroine", back.sceneObjectStates.Single().objectName);
            Assert.Equal(Color.red, back.sceneObjectStates[0].actorColor.ToColor());

            history.CheckRead("line-" + method);
            history.Load();
            Assert.True(history.CheckRead("line-" + method));

            if (method == MMSaveLoadManagerMethods.JsonEncrypted || method == MMSaveLoadManagerMethods.BinaryEncrypted)
            {
                sys.EncryptionKey = "wrong";
                init.Invoke(sys, null);
                object wrong = null;
                try { wrong = MMSaveLoadManager.Load(typeof(SaveData), "saveData3", "SaveData"); }
                catch (Exception) { }
                Assert.NotEqual("node-" + method, (wrong as SaveData)?.currentNodeName);
            }
        }
    }

    [Fact]
    public void MissingSaveFilesWarnAndFallBack()
    {
        string path = SaveDataController.GetPath("saveData5");
        Assert.False(File.Exists(path));
        Assert.Null(MMSaveLoadManager.Load(typeof(SaveData), "saveData5", "SaveData"));

        Assert.Equal("GameScene", SaveDataController.LoadSceneName(path, "saveData5"));
        SaveDataController.Load(path, null, null, "saveData5");
        Assert.Equal(2, Player.Log.Count(l => l == "[Warning] Save file not found"));

        DataController.LoadDataWithPath(path, "saveData5");
        Player.Run(2f);
        Assert.True(Logged("[Error] 读取失败" + path));
        Assert.Equal(1, Player.ErrorCount);
        Assert.Null(GameObject.FindWithTag("Load"));
        Assert.Equal("StartScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HistoryReadsFalseOnlyTheFirstTimeAndPersists()
    {
        var sys = SystemSaveDataController.Instance;
        Assert.False(File.Exists(MMSaveLoadManager.DetermineSavePath(SystemSaveDataController.folderName) + HistorySaveManager.fileName));
        Assert.False(sys.CheckRead("ch1_line1"));
        Assert.True(sys.CheckRead("ch1_line1"));
        Assert.False(sys.CheckRead("ch1_line2"));

        Restart();
        sys = SystemSaveDataController.Instance;
        Assert.True(sys.CheckRead("ch1_line1"));
        Assert.True(sys.CheckRead("ch1_line2"));
        Assert.False(sys.CheckRead("ch1_line3"));
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void BacklogKeepsTheLast50LinesWithText()
    {
        var backlog = UIManager.Instance.backlog;
        backlog.AddLog(new BacklogData { Name = "Heroine", Text = "" });
        backlog.AddLog(new BacklogData { Name = "Heroine", Text = null });
        Assert.Null(backlog.GetLastData());

        for (int i = 1; i <= 51; i++) backlog.AddLog(new BacklogData { Name = "Heroine", Text = "line " + i });
        backlog.AddLog(new BacklogData { Name = "Heroine", Text = "" });
        Assert.Equal("line 51", backlog.GetLastData().Text);

        backlog.Open();
        var items = Find("Canvas/Backlog/Scroll/Content").GetComponentsInChildren<BacklogItem>();
        Assert.Equal(50, items.Length);
        Assert.Equal("line 2", items[0].Data.Text);
        Assert.Equal("line 51", items[49].Data.Text);
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void LanguageMarksMissingKeysAndKeepsOrDefaultsTheLocale()
    {
        Player.Step(); // ChangeLanguage (async) then continues on the game's main loop
        Assert.Equal("[Missing:no_such_key]", LanguageLoader.GetText("no_such_key"));

        foreach (var code in new[] { "ja", "xx" })
        {
            LanguageLoader.Instance.ChangeLanguage(code);
            Player.Run(0.2f);
            Assert.Equal((LanguageChoice.ja, "このセーブデータを削除しますか？"), (LanguageLoader.SelectedLanguage, LanguageLoader.GetText("ui_delete_savedata")));
        }

        var culture = CultureInfo.CurrentUICulture;
        try
        {
            foreach (var (system, expected, text) in new[]
                     {
                         ("zh-CN", LanguageChoice.zh, "要删除这个存档吗？"), ("fr-FR", LanguageChoice.en, "Delete this save data?"),
                     })
            {
                CultureInfo.CurrentUICulture = new CultureInfo(system);
                GameHost.Boot(Path.Combine(Data, system));
                Assert.Equal(expected, LanguageLoader.SelectedLanguage);
                Assert.Equal(text, LanguageLoader.GetText("ui_delete_savedata"));
                Assert.Equal(expected, SystemSaveDataController.Instance.SaveData.langCode);
            }
        }
        finally { CultureInfo.CurrentUICulture = culture; }
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void PlayAudioTaskSkipsEmptyNamesAndTakesOnePathByPriority()
    {
        var music = AudioClip.Create("dup", 44100 * 3, 1, 44100, false);
        var voice = AudioClip.Create("dup", 44100, 1, 44100, false);
        Player.RegisterAsset("Audio/dup", music);
        Player.RegisterAsset("Voice/dup", voice);

        var tree = new DialogueTree();
        var tasks = new[]
        {
            new PlayAudioTask { audioName = "" },
            new PlayAudioTask { audioName = "dup", playAsMusic = true, playAsVoice = true, useNewSFX = true, fadeInTime = 0f, fadeOutTime = 0f },
            new PlayAudioTask { audioName = "dup", playAsVoice = true, useNewSFX = true },
            new PlayAudioTask { audioName = "dup", useNewSFX = true, loop = true },
        };
        DTNode last = null;
        foreach (var task in tasks)
        {
            var node = tree.AddNode<ActionNode>();
            node.action = task;
            if (last != null) tree.ConnectNodes(last, node);
            last = node;
        }
        NewController(tree).StartDialogue();
        Player.Run(0.2f);

        Assert.True(Logged("[Warning] PlayAudioTask: audioName is null or empty."));
        var audio = GameAudioController.Instance;
        Assert.Same(music, audio.TheAudio.clip);
        Assert.True(audio.TheAudio.isPlaying);
        Assert.Same(voice, audio.VoiceAudio.clip);
        Assert.False(audio.SFXAudio.isPlaying);
        var extra = audio.GetComponents<AudioSource>().Where(s => s != audio.TheAudio).Single();
        Assert.Same(music, extra.clip);
        Assert.False(extra.loop);
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void MultipleChoiceWithEveryChoiceFilteredStopsTheTree()
    {
        var never = new RuleNever();
        var tree = new DialogueTree();
        var choice = tree.AddNode<MultipleChoiceNode>();
        Inspector.Set(choice, "availableChoices", new List<MultipleChoiceNode.Choice>
        {
            new MultipleChoiceNode.Choice(new Statement("A")) { condition = never },
            new MultipleChoiceNode.Choice(new Statement("B")) { condition = never },
        });
        var after = new[] { tree.AddNode<ActionNode>(), tree.AddNode<ActionNode>() };
        foreach (var node in after) tree.ConnectNodes(choice, node);
        bool? succeeded = null;
        var ctrl = NewController(tree);

        tree.StartGraph(ctrl, ctrl.blackboard, Graph.UpdateMode.NormalUpdate, ok => succeeded = ok);
        Player.Run(0.2f);

        Assert.Equal(2, never.checks);
        Assert.False(ctrl.isRunning);
        Assert.False(succeeded);
        Assert.All(after, n => Assert.Equal(Status.Resting, n.status));
        Assert.False(Logged("multiple choice request"));
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void JumpToAnUnknownNodeWarnsAndLeavesTheTreeStopped()
    {
        Play("click Canvas/Title/StartButton", "wait 3");
        var ctrl = GameObject.FindWithTag("DialogueChapter").GetComponent<DialogueTreeController>();
        Assert.True(ctrl.isRunning);
        var line = UIManager.Instance.LastBacklog();
        Assert.NotNull(line);

        ctrl.JumpToNode("no-such-node", true);
        Play("wait 1", "mouse 0", "key Space");
        Assert.True(Logged("[Warning] Node 'no-such-node' not found."));
        Assert.False(ctrl.isRunning);
        Assert.Null(((DialogueTree)ctrl.graph).LastEnteredNodeName);
        Assert.Same(line, UIManager.Instance.LastBacklog());

        var empty = NewController(null);
        empty.JumpToNode("no-such-node", true);
        Assert.True(Logged("[Warning] Graph is null."));
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void ScreenshotCropsWideAndNarrowScreensTo16By9()
    {
        foreach (var (w, h, crop) in new[] { (2560, 1080, "截取 1920x1080，偏移(320,0)"), (1000, 1000, "截取 1000x562，偏移(0,219)"), (1001, 1000, "截取 1000x562，偏移(0,218)") })
        {
            Screen.SetResolution(w, h, true);
            Texture2D thumb = null;
            ScreenshotTool.Instance.CaptureScreenshot(694, 390, t => thumb = t);
            Player.Frames(2);
            Assert.True(Logged($"[Screenshot] 屏幕 {w}x{h} → {crop}"), crop);
            Assert.Equal((694, 390), (thumb.width, thumb.height));
        }
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void WindowedSizeIsRoundedToTheNearest16By9AfterItSettles()
    {
        Screen.SetResolution(1000, 703, FullScreenMode.FullScreenWindow);
        Player.Run(1f);
        Assert.Equal((1000, 703), (Screen.width, Screen.height));

        foreach (var (w, h, tw, th) in new[] { (1000, 703, 1250, 703), (2001, 1000, 2001, 1126), (1600, 800, 1600, 900), (1280, 720, 1280, 720) })
        {
            Screen.SetResolution(w, h, FullScreenMode.Windowed);
            Player.Run(0.3f);
            Assert.Equal((w, h), (Screen.width, Screen.height));
            Player.Run(0.3f);
            Assert.Equal((tw, th), (Screen.width, Screen.height));
        }
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void WindowModesSetTheirResolutionAndUndefinedThrows()
    {
        var sys = SystemSaveDataController.Instance;
        foreach (var (mode, w, h, full) in new[]
                 {
                     (WindowModeType.Window720p, 1280, 720, false), (WindowModeType.Window900p, 1600, 900, false),
                     (WindowModeType.Fullscreen, 1920, 1080, true), (WindowModeType.Window1080p, 1920, 1080, false),
                 })
        {
            sys.WindowModeType = mode;
            Assert.Equal((w, h, full), (Screen.width, Screen.height, Screen.fullScreen));
        }

        sys.WindowModeType = WindowModeType.Window720p;
        sys.IsFullscreen = true;
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        sys.IsFullscreen = false;
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

        Assert.Throws<ArgumentOutOfRangeException>(() => GameWindow.ChangeWindowMode((WindowModeType)7));
        Assert.Equal(0, Player.ErrorCount);
    }

    // Language and screen mode from the title; renamed actor
    [Fact]
    public void TitleLanguagePickIsSavedAndThePickerMarksTheSavedOne()
    {
        LanguageLoader.SelectedLanguage = LanguageChoice.zh;       // as in a new process: nothing has set it yet
        Restart();
        Assert.Equal("lang_en", Find<UnityEngine.UI.Image>("Canvas/Language/Current").sprite.name);
        Play("click Canvas/Language/Current", "click Canvas/Language/Dropdown/ja", "wait 0.5", "click Canvas/Title/ConfigButton", "wait 0.5");
        Assert.Equal(LanguageChoice.ja, LanguageLoader.SelectedLanguage);
        Restart();
        Assert.Equal((LanguageChoice.ja, "lang_ja"), (LanguageLoader.SelectedLanguage, Find<UnityEngine.UI.Image>("Canvas/Language/Current").sprite.name));
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void TitleScreenModeAndSettingsWindowSizeKeepTheSavedMode()
    {
        Assert.Equal((true, false), (Find<UnityEngine.UI.Toggle>("Canvas/ScreenMode/Windowed").isOn, Screen.fullScreen));
        Play("click Canvas/ScreenMode/FullScreen", "click Canvas/Title/ConfigButton", "wait 0.5");
        Assert.True(Screen.fullScreen);
        Restart();
        Assert.Equal((true, true), (Find<UnityEngine.UI.Toggle>("Canvas/ScreenMode/FullScreen").isOn, Screen.fullScreen));

        Play("click Canvas/Title/ConfigButton", "wait 0.5", "click Canvas/Config/WindowMode/720p", "click Canvas/Config/Back", "wait 0.5",
            "click Canvas/Title/ConfigButton", "wait 0.5");
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void RenamedActorKeepsItsNewNameInAnotherLanguage()
    {
        Play("click Canvas/Title/StartButton", "wait 3", "mouse 0", "wait 3", "mouse 0", "wait 3", "mouse 0", "wait 3");
        Assert.Equal("Kobayashi", Speaker);
        Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Config", "wait 0.5", "click Canvas/Config/Language/中文", "wait 0.5");
        Assert.Equal("小林", Find<DialogueActor>("SaveParent/Friend").name);
        Assert.Equal(0, Player.ErrorCount);
    }
}
