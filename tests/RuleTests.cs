// Rules and error paths the jobs rest on, driven through the game's own classes in the booted scenes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DefaultNamespace;
using LoveStoryProject;
using MoreMountains.Tools;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>A choice condition that never holds and counts its checks.</summary>
public class RuleNever : ConditionTask
{
    /// <summary>
    /// Incremented once per OnCheck call, so the multiple-choice test can prove each choice's
    /// condition was evaluated exactly once.
    /// </summary>
    public int checks;
    /// <summary>
    /// Always returns false, so every choice this condition guards is filtered out.
    /// </summary>
    protected override bool OnCheck() { checks++; return false; }
}

public class RuleTests : GameTest
{
    /// <summary>
    /// Substring match over every captured log line, so a partial message or a missing
    /// "[Warning]"/"[Error]" prefix still decides the result.
    /// </summary>
    static bool Logged(string text) => Player.Log.Any(l => l.Contains(text));

    /// <summary>
    /// Creates a fresh GameObject for each call, so controllers never share state between runs; a
    /// null tree is accepted and kept as the graph.
    /// </summary>
    static DialogueTreeController NewController(DialogueTree tree)
    {
        var ctrl = new GameObject("RuleTree").AddComponent<DialogueTreeController>();
        ctrl.graph = tree;
        return ctrl;
    }

    /// <summary>A controller whose tree runs the tasks one after another.</summary>
    static DialogueTreeController Chain(params ActionTask[] tasks)
    {
        // Each ActionNode is linked after the previous one; the first node gets no incoming link,
        // and no tasks gives an empty tree.
        var tree = new DialogueTree();
        DTNode last = null;
        foreach (var task in tasks)
        {
            var node = tree.AddNode<ActionNode>();
            node.action = task;
            // Skipped for the first node only, because there is nothing before it to connect from.
            if (last != null) tree.ConnectNodes(last, node);
            last = node;
        }
        return NewController(tree);
    }

    [Fact]
    public void MissingSaveFilesWarnAndFallBack()
    {
        // The test relies on slot 5 never having been written, so every load below goes down the
        // missing-file path.
        string path = SaveDataController.GetPath("saveData5");
        Assert.False(File.Exists(path));

        // With no file, the scene name falls back to "GameScene" instead of failing.
        Assert.Equal("GameScene", SaveDataController.LoadSceneName(path, "saveData5"));
        SaveDataController.Load(path, null, null, "saveData5");
        // Exact equality counts one warning from LoadSceneName and one from Load; a third call or
        // a changed message would break the count of 2.
        Assert.Equal(2, Player.Log.Count(l => l == "[Warning] Save file not found"));

        // Unlike the two calls above, this path logs an error (the path appended to the message),
        // and that error must be the only one.
        DataController.LoadDataWithPath(path, "saveData5");
        Player.Run(2f);
        Assert.True(Logged("[Error] 读取失败" + path));
        Assert.Equal(1, Player.ErrorCount);
        // Nothing tagged "Load" is left behind and the scene stays StartScene, so a failed load
        // changes nothing visible.
        Assert.Null(GameObject.FindWithTag("Load"));
        Assert.Equal("StartScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SaveSlotsAskBeforeOverwriteAndDeleteAndPageByEight()
    {
        const string Slots = "Canvas/SaveLoad/Slots/";
        var menuSave = new[] { "key Escape", "wait 1", "click Canvas/Menu/Panel/Save", "wait 1" };
        Play("click Canvas/Title/StartButton", "wait 3");
        Play(menuSave);
        // Saves into the empty Slot0, leaves the menu and clicks on one line, so the current line
        // now differs from the saved one and an overwrite is visible.
        Play("click " + Slots + "Slot0/NoData/Empty", "click Canvas/SaveLoad/Back", "wait 1", "key Escape", "wait 1", "mouse 0", "wait 3");
        Play(menuSave);
        // The same DataCheck component is reused after paging, which is why it later reports index
        // 8.
        var slot = Find<DataCheck>(Slots + "Slot0");
        var yesNo = Find<YesNoDialogue>("Canvas/YesNo");
        string path = SaveDataController.GetPath("saveData0");

        Play("click " + Slots + "Slot0/Bottom/Button");              // overwrite: No keeps the old save, Yes writes the new one
        Assert.True(yesNo.IsOpen);
        Assert.Equal("Overwrite this save data?", yesNo.messageText.text);
        Play("click Canvas/YesNo/No");
        // The slot still shows the line from the first save after No.
        Assert.Equal("Yuki: Good morning! Another sunny day.", slot.contentText.text);
        Play("click " + Slots + "Slot0/Bottom/Button", "click Canvas/YesNo/Yes");
        // The slot shows speaker and text, while the saved characterText holds only the text
        // without the "Classmate: " prefix.
        Assert.Equal("Classmate: Hey - wait for me!", slot.contentText.text);
        Assert.Equal("Hey - wait for me!", SaveDataController.GetSaveData(path, "saveData0").characterText);

        Play("click " + Slots + "Slot0/Delete");
        Assert.Equal("Delete this save data?", yesNo.messageText.text);
        Play("click Canvas/YesNo/Yes");
        // Deleting removes the file itself, and the slot switches back to its NoData face.
        Assert.False(File.Exists(path));
        Assert.False(slot.HasData);
        Assert.True(Find(Slots + "Slot0/NoData").activeSelf);

        var prev = Find<Button>("Canvas/SaveLoad/Prev");              // 8 slots a page; Prev is disabled on page 0
        Assert.False(prev.interactable);
        Play("click Canvas/SaveLoad/Next");
        // Page 1 starts at 1 × 8 = 8, so Slot0 holds index 8, file saveData8 and label "NO. 9"
        // (index + 1); Slot7 is 8 + 7 = 15.
        Assert.Equal((8, "saveData8", "NO. 9"), (slot.index, slot.fileName, slot.noText.text));
        Assert.Equal(15, Find<DataCheck>(Slots + "Slot7").index);
        Assert.True(prev.interactable);
        Play("click Canvas/SaveLoad/Prev");
        Assert.Equal(0, slot.index);
        Assert.False(prev.interactable);
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void ConfigDefaultsAskFirstAndRestoreEverySetting()
    {
        // Moves four settings away from their defaults before asking for the reset, so each one
        // must really be restored.
        Play("click Canvas/Title/ConfigButton", "wait 0.5", "drag Canvas/Config/BgmVolume 0.5", "drag Canvas/Config/MessageSpeed 0.8",
            "click Canvas/Config/SkipUnread/On", "click Canvas/Config/VoiceStop/Click", "click Canvas/Config/Defaults");
        Assert.Equal("Restore the default settings?", Find<YesNoDialogue>("Canvas/YesNo").messageText.text);
        Play("mouse 1", "wait 0.5");                                  // right click does not close under the question
        Assert.True(Find("Canvas/Config").activeSelf);
        Play("click Canvas/YesNo/Yes");
        var data = SystemSaveDataController.Instance.SaveData;
        // The defaults are music volume 1, message speed 0.5 (the 0.8 drag is undone), skip-unread
        // off and voice stop OnNextVoice, so SkipUnread/On and VoiceStop/Click are both reverted.
        Assert.Equal((1f, 0.5f, false, VoiceStopType.OnNextVoice), (data.bgmVolume, data.messageSpeed, data.isSkipUnread, data.voiceStopType));
        Assert.Equal(1f, Find<Slider>("Canvas/Config/BgmVolume").value);
        // The reset also reaches the slider and the audio mixer: volume 1 maps to 0 dB on
        // "MusicVolume", within 3 decimals.
        Assert.True(AudioSetting.Instance.audioMixer.GetFloat("MusicVolume", out var db));
        Assert.Equal(0f, db, 3);
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void HistoryReadsFalseOnlyTheFirstTimeAndPersists()
    {
        var sys = SystemSaveDataController.Instance;
        // No history file exists yet, so every line id starts unread.
        Assert.False(File.Exists(MMSaveLoadManager.DetermineSavePath(SystemSaveDataController.folderName) + HistorySaveManager.fileName));
        // CheckRead returns whether the id was already read and marks it read, so the first call
        // is false and the second true.
        Assert.False(sys.CheckRead("ch1_line1"));
        Assert.True(sys.CheckRead("ch1_line1"));
        Assert.False(sys.CheckRead("ch1_line2"));

        // After the restart, both ids marked before it still count as read, which shows the marks
        // were written out; an id never checked stays unread.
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
        // Empty and null texts are not stored, so with only those added there is no last entry.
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
    public void AClickCompletesATypingLineAndVoiceStopDecidesIfAdvancingStopsTheVoice()
    {
        // Local helper: the voice is playing when the voice source reports isPlaying.
        static bool Voicing() => GameAudioController.Instance.VoiceAudio.isPlaying;
        Play("click Canvas/Title/StartButton", "wait 2", "mouse 0");  // line 2 starts typing; its voice plays
        Assert.NotEqual("Hey - wait for me!", Line);
        // A click during typing finishes the line at once rather than moving to the next one.
        Play("mouse 0");
        Assert.Equal("Hey - wait for me!", Line);                     // completed, not advanced
        Play("mouse 0");                                              // OnNextVoice, the default: the voice plays on
        Assert.True(Voicing());

        Restart();
        // With OnClick set before the game starts, the advancing click stops the voice instead of
        // letting it play on.
        SystemSaveDataController.Instance.VoiceStopType = VoiceStopType.OnClick;
        Play("click Canvas/Title/StartButton", "wait 2", "mouse 0", "wait 1");
        Assert.True(Voicing());
        Play("mouse 0");
        Assert.False(Voicing());
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void LanguageMarksMissingKeysAndKeepsOrDefaultsTheLocale()
    {
        Player.Step(); // ChangeLanguage (async) then continues on the game's main loop
        // An unknown key comes back as "[Missing:" + key + "]" rather than null or empty.
        Assert.Equal("[Missing:no_such_key]", LanguageLoader.GetText("no_such_key"));

        // "ja" switches the language; "xx" is not a known code, so the second pass still expects
        // Japanese, which shows an unknown code keeps the current locale.
        foreach (var code in new[] { "ja", "xx" })
        {
            LanguageLoader.Instance.ChangeLanguage(code);
            Player.Run(0.2f);
            Assert.Equal((LanguageChoice.ja, "このセーブデータを削除しますか？"), (LanguageLoader.SelectedLanguage, LanguageLoader.GetText("ui_delete_savedata")));
        }

        // The UI culture is changed below, so it is restored in finally, even when an assertion
        // fails, so that later tests see the original.
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            // Each boot uses its own data folder, so no saved language interferes: zh-CN maps to
            // zh, and fr-FR has no match and falls back to en.
            foreach (var (system, expected, text) in new[]
                     {
                         ("zh-CN", LanguageChoice.zh, "要删除这个存档吗？"), ("fr-FR", LanguageChoice.en, "Delete this save data?"),
                     })
            {
                CultureInfo.CurrentUICulture = new CultureInfo(system);
                GameHost.Boot(Path.Combine(Data, system));
                Assert.Equal(expected, LanguageLoader.SelectedLanguage);
                Assert.Equal(text, LanguageLoader.GetText("ui_delete_savedata"));
                // The chosen language is also written into the system save data.
                Assert.Equal(expected, SystemSaveDataController.Instance.SaveData.langCode);
            }
        }
        finally { CultureInfo.CurrentUICulture = culture; }
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void PlayAudioTaskSkipsEmptyNamesAndTakesOnePathByPriority()
    {
        // Both clips share the name "dup" but differ in length (3 s and 1 s) and in asset path, so
        // each assertion shows which path was chosen.
        var music = AudioClip.Create("dup", 44100 * 3, 1, 44100, false);
        var voice = AudioClip.Create("dup", 44100, 1, 44100, false);
        Player.RegisterAsset("Audio/dup", music);
        Player.RegisterAsset("Voice/dup", voice);

        // The empty name only warns and the chain goes on; with several flags set, music wins over
        // voice and new SFX, and voice wins over new SFX.
        Chain(new PlayAudioTask { audioName = "" },
            new PlayAudioTask { audioName = "dup", playAsMusic = true, playAsVoice = true, useNewSFX = true, fadeInTime = 0f, fadeOutTime = 0f },
            new PlayAudioTask { audioName = "dup", playAsVoice = true, useNewSFX = true },
            new PlayAudioTask { audioName = "dup", useNewSFX = true, loop = true }).StartDialogue();
        Player.Run(0.2f);

        Assert.True(Logged("[Warning] PlayAudioTask: audioName is null or empty."));
        var audio = GameAudioController.Instance;
        Assert.Same(music, audio.TheAudio.clip);
        Assert.True(audio.TheAudio.isPlaying);
        Assert.Same(voice, audio.VoiceAudio.clip);
        // The shared SFX source stays idle because useNewSFX plays on a separate source.
        Assert.False(audio.SFXAudio.isPlaying);
        // The Single assertion below holds only if the voice and SFX sources are not on this
        // GameObject, so the only other source here is the one added for the new SFX.
        var extra = audio.GetComponents<AudioSource>().Where(s => s != audio.TheAudio).Single();
        Assert.Same(music, extra.clip);
        Assert.False(extra.loop);
        Player.Run(3f);                                               // the extra source goes when its clip ends
        Assert.Single(audio.GetComponents<AudioSource>());
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void PlayAudioTaskFadesMusicAndSfxInOverTheirTimes()
    {
        var audio = GameAudioController.Instance;
        // Both tasks start together: music fades in over 1 s and SFX over 0.5 s.
        Chain(new PlayAudioTask { audioName = "bgm_morning", playAsMusic = true, fadeInTime = 1f },
            new PlayAudioTask { audioName = "sfx_rain", fadeInTime = 0.5f }).StartDialogue();
        // At 0.25 s the SFX is about halfway (0.5 of 1), which the 0.1 to 0.9 range accepts.
        Player.Run(0.25f);
        Assert.InRange(audio.SFXAudio.volume, 0.1f, 0.9f);
        // At 0.5 s the SFX fade has ended and the music is about halfway.
        Player.Run(0.25f);
        Assert.InRange(audio.TheAudio.volume, 0.1f, 0.9f);
        // By 1.5 s both fades are complete and both volumes sit exactly at 1.
        Player.Run(1f);
        Assert.Equal((1f, 1f), (audio.TheAudio.volume, audio.SFXAudio.volume));
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void SkipShortensEachRunOfADelayFromItsSetTime()
    {
        UIManager.Instance.sharedVariable.IsSkip = true;            // 1 s at the skip speed of 20: 0.05 s
        var ctrl = Chain(new DelayAction { delayTime = 1f });
        // Two runs of the same controller: if the shortened time were shortened again on the
        // second run, 0.05 / 20 = 0.0025 s would end it before the 0.03 s check.
        for (int run = 0; run < 2; run++)
        {
            ctrl.StartDialogue();
            // Still running at 0.03 s, and stopped by 0.08 s, which brackets the expected 0.05 s.
            Player.Run(0.03f);
            Assert.True(ctrl.isRunning);
            Player.Run(0.05f);
            Assert.False(ctrl.isRunning);
        }
    }

    [Fact]
    public void MultipleChoiceWithEveryChoiceFilteredStopsTheTree()
    {
        var never = new RuleNever();
        var tree = new DialogueTree();
        var choice = tree.AddNode<MultipleChoiceNode>();
        // Sets the node's availableChoices field by name, giving it two choices that are both
        // guarded by the same never-true condition.
        Inspector.Set(choice, "availableChoices", new List<MultipleChoiceNode.Choice>
        {
            new MultipleChoiceNode.Choice(new Statement("A")) { condition = never },
            new MultipleChoiceNode.Choice(new Statement("B")) { condition = never },
        });
        // One target node per choice; their status shows whether the tree moved past the choice.
        var after = new[] { tree.AddNode<ActionNode>(), tree.AddNode<ActionNode>() };
        foreach (var node in after) tree.ConnectNodes(choice, node);
        bool? succeeded = null;
        var ctrl = NewController(tree);

        // Starts the graph directly so the completion callback can record success or failure.
        tree.StartGraph(ctrl, ctrl.blackboard, Graph.UpdateMode.NormalUpdate, ok => succeeded = ok);
        Player.Run(0.2f);

        // Each choice's condition was checked once, so both were filtered out.
        Assert.Equal(2, never.checks);
        Assert.False(ctrl.isRunning);
        // With no choice left, the tree stops and reports failure; neither target ran and no
        // choice request was logged.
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
        // The last backlog line is kept so the test can show that nothing advanced after the
        // failed jump.
        var line = UIManager.Instance.LastBacklog();
        Assert.NotNull(line);

        ctrl.JumpToNode("no-such-node", true);
        // Clicks and a key press after the jump: a stopped tree must not react to them.
        Play("wait 1", "mouse 0", "key Space");
        Assert.True(Logged("[Warning] Node 'no-such-node' not found."));
        Assert.False(ctrl.isRunning);
        // The tree records no entered node name after the failed jump.
        Assert.Null(((DialogueTree)ctrl.graph).LastEnteredNodeName);
        Assert.Same(line, UIManager.Instance.LastBacklog());

        // A controller with no graph only warns, and that warning does not count as an error.
        var empty = NewController(null);
        empty.JumpToNode("no-such-node", true);
        Assert.True(Logged("[Warning] Graph is null."));
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void GalleryViewerStepsBothWaysWrapsAndClosesPastTheLast()
    {
        const string Tiles = "Canvas/Gallery/Items/CgGalleryItem(Clone)#", Viewer = "Canvas/Gallery/Viewer";
        // Both images of the first CG are unlocked, so the tile counts 2 of 2 and the viewer has
        // two images to step through.
        SystemSaveDataController.Instance.AddCg("cg_01a");
        SystemSaveDataController.Instance.AddCg("cg_01b");
        Play("click Canvas/Title/GalleryButton", "wait 0.5", "click " + Tiles + "0", "wait 0.6");
        Assert.Equal("2/2", Find<CgGalleryItem>(Tiles + "0").titleText.text);
        var viewer = Find<CGViewer>(Viewer);
        Play("click " + Viewer + "/Next", "wait 0.6");
        // After Next the new image is in front and the previous one is in the back image.
        Assert.Equal(("cg_01b", "cg_01a"), (viewer.foreImage.sprite.name, viewer.backImage.sprite.name));
        Play("click " + Viewer + "/Prev", "wait 0.6");
        Assert.Equal("cg_01a", viewer.foreImage.sprite.name);
        Play("click " + Viewer + "/Prev", "wait 0.6");              // wraps to the last image
        Assert.Equal("cg_01b", viewer.foreImage.sprite.name);
        Play("click " + Viewer + "/Close", "wait 0.6");
        Assert.False(viewer.gameObject.activeSelf);
        // Reopened on the first image, two Next clicks go past the last image, which closes the
        // viewer.
        Play("click " + Tiles + "0", "wait 0.6", "click " + Viewer + "/Next", "click " + Viewer + "/Next", "wait 0.6");
        Assert.False(viewer.gameObject.activeSelf);                 // Next past the last image closes
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void CgControllerReplacesTheCurrentCgAndShowsOrFadesWithoutTheBlack()
    {
        // Prefix for the buttons under Canvas/Extras.
        const string X = "click Canvas/Extras/";
        // The wait lets the first CG finish showing before the others replace it.
        Play("click Canvas/Title/StartButton", "wait 3", X + "Cg1", "wait 2.5");
        GameObject cg1 = Find("SaveParent/CgController/CG1"), cg2 = Find("SaveParent/CgController/CG2");
        Play(X + "Cg2", "wait 1");                                  // the next CG replaces the current one
        Assert.Equal((false, true), (cg1.activeSelf, cg2.activeSelf));
        Play("wait 1.5", X + "CgEndNoFade");                        // without fade: at once
        Assert.False(cg2.activeSelf);
        Play(X + "Cg2NoFade");
        Assert.True(cg2.activeSelf);
        Play(X + "CgEndNoFade");

        var image = cg1.GetComponent<Image>();
        Play(X + "CgIndex0FadeIn");                                 // fades in over 0.5 s
        Assert.True(cg1.activeSelf);
        // Right after the call the alpha is already above zero but short of full, so the fade has
        // started.
        Assert.InRange(image.color.a, 0.1f, 0.5f);
        Play("wait 0.5");
        Assert.Equal(1f, image.color.a);
        Play(X + "CgEndFadeOut", "wait 0.2");                      // fades out over 0.5 s, then hides
        Assert.True(cg1.activeSelf);
        // Midway through the fade-out the CG is still active with a partial alpha; it is hidden
        // only after the fade ends.
        Assert.InRange(image.color.a, 0.2f, 0.7f);
        Play("wait 0.3");
        Assert.False(cg1.activeSelf);
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void VideoSkipsOnAClickOnlyOnceWatched()
    {
        Play("click Canvas/Title/StartButton", "wait 2");
        var ctrl = Chain(new PlayVideoAction { fileName = "op_movie" });
        // The same controller runs twice: the first run marks the video as watched, so only the
        // second click skips it.
        foreach (bool watched in new[] { false, true })
        {
            ctrl.StartDialogue();
            Play("wait 0.5", "mouse 0", "wait 0.5");
            // Find may return null once the player is gone, so "?. == true" counts a missing
            // player as not playing.
            Assert.Equal(!watched, Find<VideoPlayer>("VideoPlayer")?.isPlaying == true);
            // Lets the video end before the next pass.
            Play("wait 3");
        }
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void VideoWithoutAPlayerOrAClipEndsOnceAndStopsWhenItsActionIsInterrupted()
    {
        var title = Chain(new PlayVideoAction { fileName = "op_movie" });   // the title has no video player
        title.StartDialogue();
        // The tree ends within two frames instead of waiting for a video that cannot play.
        Player.Frames(2);
        Assert.False(title.isRunning);

        Play("click Canvas/Title/StartButton", "wait 2");
        int ends = 0;
        // A clip path that does not exist calls the end callback exactly once, and the VideoPlayer
        // component is removed.
        SimpleVideoPlayer.Instance.Play("Video/no_such_movie", false, error => ends++);
        Play("wait 0.5");
        Assert.Equal(1, ends);
        Assert.Null(Find("VideoPlayer").GetComponent<VideoPlayer>());

        var ctrl = Chain(new PlayVideoAction { fileName = "op_movie" });
        ctrl.StartDialogue();
        Play("wait 0.5");
        // Interrupting the action stops the video rather than leaving it playing.
        ctrl.StopDialogue();
        Play("wait 0.1");
        Assert.False(Find<VideoPlayer>("VideoPlayer")?.isPlaying == true);
        Assert.Equal(2, Player.ErrorCount);                         // no player, no clip: one error each
    }

    [Fact]
    public void CursorShrinksBackAndLegsAndArmsFollowThePointerByTheirShare()
    {
        Play("hover Canvas/Title/StartButton");
        // Hovering nothing after a button: within 0.1 s the cursor is back to scale 1.
        Player.Hover(null);
        Player.Run(0.1f);
        Assert.Equal(1f, Find("Canvas/DynamicCursor").transform.localScale.x, 3);
        // The pointer moves from (960, 540) to (1440, 810); each bone's expected local position is
        // (share, share, 0) for this move.
        Play("click Canvas/Title/StartButton", "wait 2", "move 960 540", "move 1440 810");
        foreach (var (bone, share) in new[] { ("LegL", 0.5f), ("UpperArm", 0.25f), ("UpperArm/LowerArm", 0.35f) })
            Assert.Equal(new Vector3(share, share, 0), Find("SaveParent/Heroine/" + bone).transform.localPosition);
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void ToggleGirlShowsAgainAndResetDayReshowsHiddenSprites()
    {
        // Two toggles bring the girl back to visible.
        Play("click Canvas/Title/StartButton", "wait 2", "click Canvas/Extras/ToggleGirl", "click Canvas/Extras/ToggleGirl");
        Assert.True(Find("Canvas/Extras/Girl").activeSelf);
        // ResetDay reactivates a background sprite that was hidden.
        Find("SaveParent/Background/Night").SetActive(false);
        Play("click Canvas/Extras/ResetDay");
        Assert.True(Find("SaveParent/Background/Night").activeSelf);
    }

    [Fact]
    public void ScreenshotCropsWideAndNarrowScreensTo16By9()
    {
        // Worked examples: 2560×1080 is wider than 16:9, so the width becomes 1080 × 16 / 9 = 1920
        // and the offset (2560 − 1920) / 2 = 320; 1000×1000 is taller, so the height becomes 562
        // and the offset (1000 − 562) / 2 = 219.
        foreach (var (w, h, crop) in new[] { (2560, 1080, "截取 1920x1080，偏移(320,0)"), (1000, 1000, "截取 1000x562，偏移(0,219)"), (1001, 1000, "截取 1000x562，偏移(0,218)") })
        {
            Screen.SetResolution(w, h, true);
            Texture2D thumb = null;
            ScreenshotTool.Instance.CaptureScreenshot(694, 390, t => thumb = t);
            Player.Frames(2);
            Assert.True(Logged($"[Screenshot] 屏幕 {w}x{h} → {crop}"), crop);
            // Whatever the crop, the thumbnail comes out at the requested 694×390.
            Assert.Equal((694, 390), (thumb.width, thumb.height));
        }
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void WindowedSizeIsRoundedToTheNearest16By9AfterItSettles()
    {
        // In full-screen window mode the odd 1000×703 size is kept and not rounded.
        Screen.SetResolution(1000, 703, FullScreenMode.FullScreenWindow);
        Player.Run(1f);
        Assert.Equal((1000, 703), (Screen.width, Screen.height));

        // After 0.3 s the size is unchanged; by 0.6 s the short side has grown: 703 × 16 / 9 =
        // 1249.8 rounds to 1250, 2001 × 9 / 16 = 1125.6 rounds to 1126, 1600×800 becomes 1600×900,
        // and 1280×720 stays as it is.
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
    public void TitleFittersScaleItAndPlaceTheLogoForTallerScreens()
    {
        Play("key Space", "key Space", "wait 1.2");                  // the warning ends and shows the logo
        // At a height of 1200 the narrower width gives a smaller title scale and a higher logo:
        // 1920 wide gives 0.9 and 340, 1600 wide gives 0.75 and 380.
        foreach (var (w, scale, y) in new[] { (1920, 0.9f, 340f), (1600, 0.75f, 380f) })
        {
            Screen.SetResolution(w, 1200, FullScreenMode.FullScreenWindow);
            Player.Step();
            Assert.Equal(scale, Find("Canvas/Title").transform.localScale.x, 3);
            Assert.Equal(y, Find<RectTransform>("Canvas/Title/Logo").anchoredPosition.y);
        }
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void WindowModesSetTheirResolutionAreWrittenAndUndefinedThrows()
    {
        var sys = SystemSaveDataController.Instance;
        // Setting the property applies its preset at once: 900p and 1080p are windowed, and
        // Fullscreen is 1920×1080.
        foreach (var (mode, w, h, full) in new[]
                 {
                     (WindowModeType.Window900p, 1600, 900, false), (WindowModeType.Fullscreen, 1920, 1080, true),
                     (WindowModeType.Window1080p, 1920, 1080, false),
                 })
        {
            sys.WindowModeType = mode;
            Assert.Equal((w, h, full), (Screen.width, Screen.height, Screen.fullScreen));
        }

        sys.WindowModeType = WindowModeType.Window720p;
        // Turning full screen off restores the 720p preset rather than keeping 1920×1080.
        sys.IsFullscreen = true;                                      // off again: back to the preset
        sys.IsFullscreen = false;
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

        // 7 is not a defined WindowModeType, and the call throws instead of choosing a size.
        Assert.Throws<ArgumentOutOfRangeException>(() => GameWindow.ChangeWindowMode((WindowModeType)7));

        // Two writes with only the mode changed between them; after the restart the second write's
        // 900p is what loads.
        sys.WriteSystemSaveData();
        sys.WindowModeType = WindowModeType.Window900p;                // only the window mode changes before the next write
        sys.WriteSystemSaveData();
        Restart();
        Assert.Equal(WindowModeType.Window900p, SystemSaveDataController.Instance.WindowModeType);
        Assert.Equal(0, Player.ErrorCount);
    }

    // CG display and viewer
    [Fact]
    public void CgLoadsHideTheLastCgAndAFadeOutHidesItsOwnCgLeavingItOpaque()
    {
        const string X = "click Canvas/Extras/";
        Play("click Canvas/Title/StartButton", "wait 3");
        GameObject cg1 = Find("SaveParent/CgController/CG1"), cg2 = Find("SaveParent/CgController/CG2");
        // Local helper reading the CG Image's alpha.
        static float Alpha(GameObject cg) => cg.GetComponent<UnityEngine.UI.Image>().color.a;

        Play(X + "Cg2NoFade", X + "CgIndex0FadeIn");                // loads without the black fade hide the CG before
        Assert.False(cg2.activeSelf);
        // Showing CG2 and then CG1 without fade, then ending without fade, leaves both hidden.
        Play("wait 0.5", X + "Cg2NoFade", X + "CgIndex0NoFade", X + "CgEndNoFade");
        Assert.Equal((false, false), (cg1.activeSelf, cg2.activeSelf));

        // CG2 loads while CG1 is fading out; the end of that fade hides only CG1.
        Play(X + "CgIndex0NoFade", X + "CgEndFadeOut", "wait 0.2", X + "Cg2NoFade", "wait 0.4");
        Assert.True(cg2.activeSelf);                                // the fade hid CG1, not the CG loaded meanwhile
        // After CG2 has faded out, both CGs are shown again and must be fully opaque, not left at
        // the faded alpha.
        Play(X + "CgIndex1FadeOut", "wait 0.5", X + "CgIndex0NoFade", X + "Cg2NoFade");
        Assert.Equal((true, 1f, 1f), (cg2.activeSelf, Alpha(cg2), Alpha(cg1))); // faded-out CGs show opaque again
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void CgViewerOpenedAgainWhileClosingStaysOpen()
    {
        const string Tile = "click Canvas/Gallery/Items/CgGalleryItem(Clone)#0", Viewer = "Canvas/Gallery/Viewer";
        SystemSaveDataController.Instance.AddCg("cg_01a");
        Restart();
        // The tile is clicked again 0.2 s into closing; the viewer must stay active with its
        // canvas group at alpha 1.
        Play("click Canvas/Title/GalleryButton", "wait 0.5", Tile, "wait 0.6", "click " + Viewer + "/Close", "wait 0.2", Tile, "wait 0.6");
        var viewer = Find<CGViewer>(Viewer);
        Assert.Equal((true, 1f), (viewer.gameObject.activeSelf, viewer.canvasGroup.alpha));
        Assert.Equal(0, Player.ErrorCount);
    }

    // Music resume and character tint
    [Fact]
    public void ContinuedMusicPlaysAtOnceAndFadesInFromSilence()
    {
        var audio = GameAudioController.Instance;
        // A 10 s clip is long enough not to end during the checks.
        audio.TheAudio.clip = AudioClip.Create("bgm", 44100 * 10, 1, 44100, false);
        audio.TheAudio.Play();
        audio.PauseMusic();
        // 1.2 s is enough for the pause to stop playback.
        Player.Run(1.2f);
        Assert.False(audio.TheAudio.isPlaying);
        // Playback resumes at once while the volume rises from silence over about 1 s, so at 0.5 s
        // it is partway and by 1.2 s it is exactly 1.
        audio.ContinueMusic();
        Player.Run(0.5f);
        Assert.True(audio.TheAudio.isPlaying);
        Assert.InRange(audio.TheAudio.volume, 0.2f, 0.9f); // rising over 1 s
        Player.Run(0.7f);
        Assert.Equal(1f, audio.TheAudio.volume);
    }

    [Fact]
    public void GreyedCharacterFadesToWhiteAfterATriggerThatDoesNotWait()
    {
        // Advances past the Smile trigger, which does not wait, on the greyed friend.
        Play("click Canvas/Title/StartButton", "wait 2", "mouse 0", "wait 2.5", "key Space", "wait 2", "key Space", "wait 1");
        Assert.Equal("Let's walk to school together.", Line); // after the Smile trigger on the grey friend
        // The friend's skeleton color is back to white once that trigger ran.
        Assert.Equal(Color.white, Find<Spine.Unity.SkeletonMecanim>("SaveParent/Friend").Skeleton.GetColor());
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void AWaitedTriggerEndsAfterTheStateItRestartsOrAtOnceWhenNothingTakesIt()
    {
        var animator = new GameObject("Dancer").AddComponent<Animator>();
        // Idle has length 0, and Spin lasts 1 s and is taken by the "Spin" trigger; the 2 s run
        // lets the first spin finish before the checks.
        animator.runtimeAnimatorController = new RuntimeAnimatorController("Dance").State("Idle", 0).State("Spin", 1f, new[] { "Spin" });
        animator.SetTrigger("Spin");
        Player.Run(2f);
        // "Spin" restarts the 1 s state, so the tree is still running at 0.5 s and done by 1.1 s;
        // nothing takes "Jump", so that tree has already ended at 0.5 s.
        foreach (var (trigger, busy) in new[] { ("Spin", true), ("Jump", false) })
        {
            var ctrl = Chain(new SetAnimatorTrigger { targetAnimator = animator, triggerName = trigger, NeedWaitingFor = true });
            ctrl.StartDialogue();
            Player.Run(0.5f);
            Assert.Equal(busy, ctrl.isRunning);
            Player.Run(0.6f);
            Assert.False(ctrl.isRunning);
        }
        Assert.Equal(0, Player.ErrorCount);
    }

    // Language and screen mode from the title; renamed actor
    [Fact]
    public void TitleLanguagePickIsSavedAndThePickerMarksTheSavedOne()
    {
        LanguageLoader.SelectedLanguage = LanguageChoice.zh;       // as in a new process: nothing has set it yet
        Restart();
        // On a first boot the picker shows English.
        Assert.Equal("lang_en", Find<UnityEngine.UI.Image>("Canvas/Language/Current").sprite.name);
        // Picks Japanese from the dropdown, then opens the config so the choice is applied before
        // the restart.
        Play("click Canvas/Language/Current", "click Canvas/Language/Dropdown/ja", "wait 0.5", "click Canvas/Title/ConfigButton", "wait 0.5");
        Assert.Equal(LanguageChoice.ja, LanguageLoader.SelectedLanguage);
        Restart();
        // After the restart both the loaded language and the picker's sprite show Japanese.
        Assert.Equal((LanguageChoice.ja, "lang_ja"), (LanguageLoader.SelectedLanguage, Find<UnityEngine.UI.Image>("Canvas/Language/Current").sprite.name));
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void TitleScreenModeAndSettingsWindowSizeKeepTheSavedMode()
    {
        // The game starts windowed, with the Windowed toggle on.
        Assert.Equal((true, false), (Find<UnityEngine.UI.Toggle>("Canvas/ScreenMode/Windowed").isOn, Screen.fullScreen));
        Play("click Canvas/ScreenMode/FullScreen", "click Canvas/Title/ConfigButton", "wait 0.5");
        Assert.True(Screen.fullScreen);
        Restart();
        // After the restart the full-screen choice is restored and the toggle matches it.
        Assert.Equal((true, true), (Find<UnityEngine.UI.Toggle>("Canvas/ScreenMode/FullScreen").isOn, Screen.fullScreen));

        // Choosing 720p in the settings gives a 1280×720 window, and opening the config again must
        // not switch back to full screen.
        Play("click Canvas/Title/ConfigButton", "wait 0.5", "click Canvas/Config/WindowMode/720p", "click Canvas/Config/Back", "wait 0.5",
            "click Canvas/Title/ConfigButton", "wait 0.5");
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void RenamedActorKeepsItsNewNameInAnotherLanguage()
    {
        // Four lines in, the friend speaks under the name "Kobayashi".
        Play("click Canvas/Title/StartButton", "wait 3", "mouse 0", "wait 3", "mouse 0", "wait 3", "mouse 0", "wait 3");
        Assert.Equal("Kobayashi", Speaker);
        Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Config", "wait 0.5", "click Canvas/Config/Language/中文", "wait 0.5");
        // After switching to Chinese the actor keeps the renamed name, now shown as 小林.
        Assert.Equal("小林", Find<DialogueActor>("SaveParent/Friend").name);
        Assert.Equal(0, Player.ErrorCount);
    }
}
