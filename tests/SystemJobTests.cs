// Jobs J8–J14 of issue 10: save, load, settings, language, gallery, CG display and video.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DefaultNamespace;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class SystemJobTests : GameTest
{
    const string Slots = "Canvas/SaveLoad/Slots/";

    /// <summary>New game, then lines 1–4 and the first choice: "Great!" shows, affection is 1.</summary>
    static readonly string[] ToBranchA =
    {
        "click Canvas/Title/StartButton", "wait 3", "mouse 0", "wait 3", "mouse 0", "wait 3", "mouse 0", "wait 3",
        "mouse 0", "wait 3", "click Canvas/Dialogue/Options/ChoiceButton(Clone)#0", "wait 3",
    };

    /// <summary>On to line 6, shown over CG1 (chapter 1 unlocks it on the way).</summary>
    static readonly string[] ToCgLine = ToBranchA.Concat(new[] { "mouse 0", "wait 3", "mouse 0", "wait 3", "mouse 0", "wait 3" }).ToArray();

    static void SaveToSlot0FromMenu()
        => Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Save", "wait 1", "click " + Slots + "Slot0/NoData/Empty", "wait 0.5",
            "click Canvas/SaveLoad/Back", "wait 1", "key Escape", "wait 1");

    // J8: from the menu, an empty slot saves at once and shows the date and the line.
    [Fact]
    public void SaveFromTheMenuFillsAnEmptySlot()
    {
        Play("click Canvas/Title/StartButton", "wait 3", "key Escape", "wait 1", "click Canvas/Menu/Panel/Save", "wait 1");
        var slot = Find<DataCheck>(Slots + "Slot0");
        string path = SaveDataController.GetPath("saveData0");
        Assert.False(File.Exists(path));
        Play("click " + Slots + "Slot0/NoData/Empty");
        Assert.False(Find<YesNoDialogue>("Canvas/YesNo").IsOpen);
        Assert.True(File.Exists(path));
        Assert.True(slot.HasData);
        Assert.True(DateTime.TryParseExact(slot.dayText.text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _));
        Assert.Equal("Yuki: Good morning! Another sunny day.", slot.contentText.text);
        Assert.Equal(0, Player.ErrorCount);
    }

    // J9: a save loaded from the title restores the scene, variables, music, actors and backlog; the story goes on.
    [Fact]
    public void LoadFromTitleRestoresTheSavedGame()
    {
        Play(ToBranchA);
        SaveToSlot0FromMenu();
        Restart();                                                  // a new session, loading from the title
        Play("click Canvas/Title/LoadButton", "wait 1", "click " + Slots + "Slot0/Bottom/Button");
        Assert.Equal("Load this save data?", Find<YesNoDialogue>("Canvas/YesNo").messageText.text);
        Play("click Canvas/YesNo/Yes", "wait 4");

        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Find<Blackboard>("DialogueChapter").GetVariableValue<int>("affection"));
        Assert.Equal(("Yuki", "Great!"), (Speaker, Line));
        var music = GameAudioController.Instance.TheAudio;
        Assert.True(music.isPlaying);
        Assert.Equal("bgm_morning", music.clip.name);
        Assert.Equal("Kobayashi", Find<DialogueActor>("SaveParent/Friend").name);
        Assert.Equal(new Color(1f, 0.6f, 0.8f, 1f), Find<DialogueActor>("SaveParent/Heroine").dialogueColor);
        Assert.Equal("Great!", UIManager.Instance.LastBacklog()?.Text);
        Play("mouse 0", "wait 3");                                  // the story goes on from the saved node
        Assert.Equal("The wind stops. All is quiet.", Line);
        Assert.Equal(0, Player.ErrorCount);
    }

    // J10: settings change the system save and the mixer; closing writes them and they last past a restart.
    [Fact]
    public void SettingsChangeSystemSaveAndMixerAndPersist()
    {
        static float MusicDb()
        {
            Assert.True(AudioSetting.Instance.audioMixer.GetFloat("MusicVolume", out var db));
            return db;
        }
        Play("click Canvas/Title/ConfigButton", "wait 0.5", "drag Canvas/Config/BgmVolume 0.5", "drag Canvas/Config/MessageSpeed 0.8",
            "click Canvas/Config/SkipUnread/On", "click Canvas/Config/VoiceStop/Click");
        var data = SystemSaveDataController.Instance.SaveData;
        Assert.Equal((0.5f, 0.8f, true, VoiceStopType.OnClick), (data.bgmVolume, data.messageSpeed, data.isSkipUnread, data.voiceStopType));
        Assert.InRange(MusicDb(), -6.1f, -5.9f);

        Play("mouse 1", "wait 0.5");                                // right click closes and writes the system save
        Assert.False(Find("Canvas/Config").activeSelf);
        Restart();
        data = SystemSaveDataController.Instance.SaveData;
        Assert.Equal((0.5f, 0.8f, true, VoiceStopType.OnClick), (data.bgmVolume, data.messageSpeed, data.isSkipUnread, data.voiceStopType));
        Assert.InRange(MusicDb(), -6.1f, -5.9f);
        Play("click Canvas/Title/ConfigButton", "wait 0.5");
        Assert.Equal(0.5f, Find<Slider>("Canvas/Config/BgmVolume").value);
        Assert.Equal(0, Player.ErrorCount);
    }

    // J11: a language picked on the title or in the settings changes texts, sprites, fonts, names, lines and triggers.
    [Fact]
    public void LanguageChangesTextsSpritesFontsNamesLinesAndTriggers()
    {
        static bool Waving(string state) => Find<Animator>("SaveParent/Heroine").GetCurrentAnimatorStateInfo(0).IsName(state);
        Play("key Space", "wait 3", "key Space", "wait 2",         // the warning reveals the logo
            "click Canvas/Language/Current", "click Canvas/Language/Dropdown/ja", "wait 0.5");
        var start = Find<TMPro.TextMeshProUGUI>("Canvas/Title/StartButton/Text");
        Assert.Equal(("はじめから", "NotoSansJP SDF"), (start.text, start.font.name));
        Assert.Equal("title_ja", Find<Image>("Canvas/Title/Logo").sprite.name);
        Assert.Equal("lang_ja", Find<Image>("Canvas/Language/Current").sprite.name);

        Play("click Canvas/Title/StartButton", "wait 3");
        Assert.Equal("第一章　晴れの日", Find<TMPro.TextMeshProUGUI>("SaveParent/ChapterTitle/Text").text);
        Assert.Equal(("ユキ", "おはよう！今日もいい天気だね。"), (Speaker, Line));
        Play("mouse 0", "wait 3");
        Assert.Equal(("クラスメイト", "おーい、待ってよ！"), (Speaker, Line));
        Play("mouse 0", "wait 0.2");
        Assert.True(Waving("Wave_ri"));

        // English from the settings while playing: labels and actor names follow at once, the next lines too.
        Play("wait 2", "key Escape", "wait 1", "click Canvas/Menu/Panel/Config", "wait 0.5", "click Canvas/Config/Language/English", "wait 0.5");
        Assert.Equal("Back", Find<TMPro.TextMeshProUGUI>("Canvas/Config/Back/Text").text);
        Assert.Equal("Roboto SDF", Find<TMPro.TextMeshProUGUI>("Canvas/Menu/Panel/Save/Text").font.name);
        Assert.Equal("Yuki", Find<DialogueActor>("SaveParent/Heroine").name);
        Play("mouse 1", "wait 0.5", "mouse 0", "wait 3");
        Assert.Equal(("Kobayashi", "Let's walk to school together."), (Speaker, Line));

        Restart();                                                  // English is kept; its wave trigger is Wave_ying
        Play("click Canvas/Title/StartButton", "wait 3", "mouse 0", "wait 3", "mouse 0", "wait 0.2");
        Assert.True(Waving("Wave_ying"));
        Assert.Equal(0, Player.ErrorCount);
    }

    // J12: a CG the story unlocks (UnlockCgTask) opens from its gallery tile in a later session; a locked tile opens nothing.
    [Fact]
    public void GalleryOpensTheCgTheStoryUnlocked()
    {
        const string Tiles = "Canvas/Gallery/Items/CgGalleryItem(Clone)#", Viewer = "Canvas/Gallery/Viewer";
        Play(ToCgLine);
        Restart();
        Play("click Canvas/Title/GalleryButton", "wait 0.5");
        Assert.Equal("1/2", Find<CgGalleryItem>(Tiles + "0").titleText.text);
        Assert.True(Find(Tiles + "1/Empty").activeSelf);           // "Night": nothing unlocked
        Play("click " + Tiles + "1", "wait 0.5");
        Assert.False(Find(Viewer).activeSelf);
        Play("click " + Tiles + "0", "wait 0.6");
        Assert.True(Find(Viewer).activeSelf);
        Assert.Equal("cg_01a", Find<CGViewer>(Viewer).foreImage.sprite.name);
        Assert.Equal(0, Player.ErrorCount);
    }

    // J13: the story's CG line shows CG1 behind the black fade, and the next click hides it behind another.
    [Fact]
    public void StoryShowsAndHidesItsCgBehindTheBlackFade()
    {
        static float Black() => Find<Image>("BlackCanvas(Clone)/Black").color.a;
        Play(ToBranchA);
        Play("mouse 0", "wait 3", "mouse 0", "wait 1.5");           // line 5, then the music goes on
        var cg1 = Find("SaveParent/CgController/CG1");
        Play("mouse 0", "wait 0.9");
        Assert.False(cg1.activeSelf);
        Assert.InRange(Black(), 0.9f, 1f);
        Play("wait 0.2");                                           // shown at the fade's middle, still nearly black
        Assert.True(cg1.activeSelf);
        Assert.InRange(Black(), 0.7f, 1f);
        Play("wait 1.5");
        Assert.Null(Player.Find("BlackCanvas(Clone)"));
        Assert.Equal("I will always remember this moment.", Line);
        Play("mouse 0", "wait 0.9");
        Assert.True(cg1.activeSelf);
        Play("wait 0.2");
        Assert.False(cg1.activeSelf);
        Assert.Equal(0, Player.ErrorCount);
    }

    // J14: the story's video plays at its line to its end, is recorded as watched, and the story goes on.
    [Fact]
    public void VideoPlaysToItsEndAndTheStoryGoesOn()
    {
        static bool Playing()
        {
            var video = Find<VideoPlayer>("VideoPlayer");
            return video != null && video.isPlaying;
        }
        Play(ToCgLine);
        Play("mouse 0", "wait 0.5");
        Assert.True(Playing());
        Assert.DoesNotContain("op_movie", SystemSaveDataController.Instance.SaveData.videoLabels);
        Play("wait 2.5");                                           // 3 s clip: it ended and is recorded
        Assert.False(Playing());
        Assert.Contains("op_movie", SystemSaveDataController.Instance.SaveData.videoLabels);
        Play("wait 2");
        Assert.Equal("Night falls.", Line);
        Assert.Equal(0, Player.ErrorCount);
    }
}
