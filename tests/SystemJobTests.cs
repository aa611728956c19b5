// Jobs J8–J14 of issue 10: save, load, settings, language, gallery, CG display and video.
using System;
using System.Globalization;
using System.IO;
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

    static void SaveToSlot0FromMenu()
        => Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Save", "wait 1", "click " + Slots + "Slot0/NoData/Empty", "wait 0.5",
            "click Canvas/SaveLoad/Back", "wait 1", "key Escape", "wait 1");

    [Fact]
    public void J8_SaveSlotsOverwriteDeleteAndPages()
    {
        Play("click Canvas/Title/StartButton", "wait 3", "key Escape", "wait 1", "click Canvas/Menu/Panel/Save", "wait 1");
        var slot = Find<DataCheck>(Slots + "Slot0");
        var yesNo = Find<YesNoDialogue>("Canvas/YesNo");
        string path = SaveDataController.GetPath("saveData0");
        Assert.False(File.Exists(path));

        Play("click " + Slots + "Slot0/NoData/Empty");             // an empty slot saves at once
        Assert.False(yesNo.IsOpen);
        Assert.True(File.Exists(path));
        Assert.True(File.Exists(path + ".png"));
        Assert.True(slot.HasData);
        Assert.True(DateTime.TryParseExact(slot.dayText.text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _));
        Assert.Equal("Yuki: Good morning! Another sunny day.", slot.contentText.text);
        Assert.Equal((694, 390), (slot.thumbnail.texture.width, slot.thumbnail.texture.height));

        // Next line, then overwrite: it asks first; No keeps the old save, Yes writes the new one.
        Play("click Canvas/SaveLoad/Back", "wait 1", "key Escape", "wait 1", "mouse 0", "wait 3",
            "key Escape", "wait 1", "click Canvas/Menu/Panel/Save", "wait 1", "click " + Slots + "Slot0/Bottom/Button");
        Assert.True(yesNo.IsOpen);
        Assert.Equal("Overwrite this save data?", yesNo.messageText.text);
        Play("click Canvas/YesNo/No");
        Assert.Equal("Yuki: Good morning! Another sunny day.", slot.contentText.text);
        Play("click " + Slots + "Slot0/Bottom/Button", "click Canvas/YesNo/Yes");
        Assert.Equal("Classmate: Hey - wait for me!", slot.contentText.text);
        Assert.Equal("Hey - wait for me!", SaveDataController.GetSaveData(path, "saveData0").characterText);

        // Delete asks first; Yes removes the file and empties the slot.
        Play("click " + Slots + "Slot0/Delete");
        Assert.Equal("Delete this save data?", yesNo.messageText.text);
        Play("click Canvas/YesNo/Yes");
        Assert.False(File.Exists(path));
        Assert.False(slot.HasData);
        Assert.True(Find(Slots + "Slot0/NoData").activeSelf);

        // Pages: 8 slots a page; Prev is disabled on page 0.
        var prev = Find<Button>("Canvas/SaveLoad/Prev");
        Assert.False(prev.interactable);
        Play("click Canvas/SaveLoad/Next");
        Assert.Equal((8, "saveData8", "NO. 9"), (slot.index, slot.fileName, slot.noText.text));
        Assert.Equal(15, Find<DataCheck>(Slots + "Slot7").index);
        Assert.True(prev.interactable);
        Play("click Canvas/SaveLoad/Prev");
        Assert.Equal(0, slot.index);
        Assert.False(prev.interactable);
        Assert.Equal(0, Player.ErrorCount);
    }
    [Fact]
    public void J9_LoadFromTitleRestoresTheSavedGame()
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
    [Fact]
    public void J10_SettingsChangeSystemSaveAndMixerAndPersist()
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
        Play("click Canvas/Config/Defaults");
        var yesNo = Find<YesNoDialogue>("Canvas/YesNo");
        Assert.Equal("Restore the default settings?", yesNo.messageText.text);
        Play("mouse 1", "wait 0.5");                                // right click does not close under the question
        Assert.True(Find("Canvas/Config").activeSelf);
        Play("click Canvas/YesNo/Yes");
        data = SystemSaveDataController.Instance.SaveData;
        Assert.Equal((1f, 0.5f, false, VoiceStopType.OnNextVoice), (data.bgmVolume, data.messageSpeed, data.isSkipUnread, data.voiceStopType));
        Assert.Equal(1f, Find<Slider>("Canvas/Config/BgmVolume").value);
        Assert.Equal(0f, MusicDb(), 3);
        Assert.Equal(0, Player.ErrorCount);
    }
    [Fact]
    public void J11_LanguageChangesTextsSpritesFontsNamesLinesAndTriggers()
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
    [Fact]
    public void J12_GalleryOpensOnlyUnlockedCgsAndTheViewerSteps()
    {
        const string Tiles = "Canvas/Gallery/Items/CgGalleryItem(Clone)#", Viewer = "Canvas/Gallery/Viewer";
        SystemSaveDataController.Instance.AddCg("cg_01a");         // as UnlockCgTask does in the story
        SystemSaveDataController.Instance.AddCg("cg_01b");
        Restart();                                                  // the unlocks were written to the system save
        Assert.Equal(new[] { "cg_01a", "cg_01b" }, SystemSaveDataController.Instance.SaveData.cgLabels);
        Play("click Canvas/Title/GalleryButton", "wait 0.5");
        Assert.Equal("2/2", Find<CgGalleryItem>(Tiles + "0").titleText.text);
        Assert.True(Find(Tiles + "1/Empty").activeSelf);           // "Night": nothing unlocked
        Play("click " + Tiles + "1", "wait 0.5");
        Assert.False(Find(Viewer).activeSelf);

        var viewer = Find<CGViewer>(Viewer);
        Play("click " + Tiles + "0", "wait 0.6");
        Assert.True(viewer.gameObject.activeSelf);
        Assert.Equal("cg_01a", viewer.foreImage.sprite.name);
        Play("click " + Viewer + "/Next", "wait 0.6");
        Assert.Equal(("cg_01b", "cg_01a"), (viewer.foreImage.sprite.name, viewer.backImage.sprite.name));
        Play("click " + Viewer + "/Prev", "wait 0.6");
        Assert.Equal("cg_01a", viewer.foreImage.sprite.name);
        Play("click " + Viewer + "/Prev", "wait 0.6");             // wraps to the last image
        Assert.Equal("cg_01b", viewer.foreImage.sprite.name);
        Play("click " + Viewer + "/Close", "wait 0.6");
        Assert.False(viewer.gameObject.activeSelf);
        Play("click " + Tiles + "0", "wait 0.6", "click " + Viewer + "/Next", "click " + Viewer + "/Next", "wait 0.6");
        Assert.False(viewer.gameObject.activeSelf);                // Next past the last image closes
        Assert.Equal(0, Player.ErrorCount);
    }
    [Fact]
    public void J13_CgControllerShowsAndHidesCgs()
    {
        const string X = "click Canvas/Extras/";
        Play("click Canvas/Title/StartButton", "wait 3");
        GameObject cg1 = Find("SaveParent/CgController/CG1"), cg2 = Find("SaveParent/CgController/CG2");
        static float Black() => Find<Image>("BlackCanvas(Clone)/Black").color.a;

        Play(X + "Cg1", "wait 0.5");                               // behind the black fade: shown at its middle
        Assert.False(cg1.activeSelf);
        Assert.InRange(Black(), 0.3f, 0.95f);
        Play("wait 0.5");
        Assert.True(cg1.activeSelf);
        Assert.InRange(Black(), 0.7f, 1f);                       // still nearly black
        Play("wait 1.5");
        Assert.Null(Player.Find("BlackCanvas(Clone)"));
        Play(X + "Cg2", "wait 1");                                  // the next CG replaces the current one
        Assert.Equal((false, true), (cg1.activeSelf, cg2.activeSelf));
        Play("wait 1.5", X + "CgEnd", "wait 0.5");
        Assert.True(cg2.activeSelf);
        Play("wait 0.6");
        Assert.False(cg2.activeSelf);

        Play("wait 1.5", X + "Cg2NoFade");                         // without fade: at once
        Assert.True(cg2.activeSelf);
        Play(X + "CgEndNoFade");
        Assert.False(cg2.activeSelf);

        var image = cg1.GetComponent<Image>();
        Play(X + "CgIndex0FadeIn");                                 // fades in over 0.5 s
        Assert.True(cg1.activeSelf);
        Assert.InRange(image.color.a, 0.1f, 0.5f);
        Play("wait 0.5");
        Assert.Equal(1f, image.color.a);
        Play(X + "CgEndFadeOut", "wait 0.2");                      // fades out over 0.5 s, then hides
        Assert.True(cg1.activeSelf);
        Assert.InRange(image.color.a, 0.2f, 0.7f);
        Play("wait 0.3");
        Assert.False(cg1.activeSelf);
        Assert.Equal(0, Player.ErrorCount);
    }

    [Fact]
    public void J14_VideoPlaysToItsEndAndOnlyAWatchedOneSkips()
    {
        static bool Playing()
        {
            var video = Find<VideoPlayer>("VideoPlayer");
            return video != null && video.isPlaying;
        }
        Play(ToBranchA);
        Play("mouse 0", "wait 3", "mouse 0", "wait 3", "mouse 0", "wait 3");
        Assert.Equal("I will always remember this moment.", Line);
        SaveToSlot0FromMenu();

        Play("mouse 0", "wait 0.5");
        Assert.True(Playing());
        Play("mouse 0", "wait 1");                                  // not watched yet: a click does not skip
        Assert.True(Playing());
        Assert.DoesNotContain("op_movie", SystemSaveDataController.Instance.SaveData.videoLabels);
        Play("wait 2");                                             // 3 s clip: it ended and is recorded
        Assert.False(Playing());
        Assert.Contains("op_movie", SystemSaveDataController.Instance.SaveData.videoLabels);
        Play("wait 2");
        Assert.Equal("Night falls.", Line);

        // Load the save before it and play it again: now a click skips it.
        Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Load", "wait 1", "click " + Slots + "Slot0/Bottom/Button",
            "click Canvas/YesNo/Yes", "wait 4");
        Assert.Equal("I will always remember this moment.", Line);
        Play("mouse 0", "wait 0.5");
        Assert.True(Playing());
        Play("mouse 0");
        Assert.False(Playing());
        Play("wait 2");
        Assert.Equal("Night falls.", Line);
        Assert.Equal(0, Player.ErrorCount);
    }
}
