// Jobs J1-J7 of issue 10: title, story, audio, auto/skip, hiding the window, backlog and menu, played as a player would.
using System.Linq;
using GameProject;
using LoveStoryProject;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using NodeCanvas.DialogueTrees.UI.Examples;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryJobTests : GameTest
{
    static GameAudioController Audio => GameAudioController.Instance;
    static Blackboard Chapter => Find<Blackboard>("DialogueChapter");

    /// <summary>New game from the title; the first line has typed out.</summary>
    static void NewGame() => Play("click Canvas/Title/StartButton", "wait 2");

    // J1: the title starts a new game; after a clear it offers Rewrite, which starts one marked as a rewrite.
    [Fact]
    public void TitleStartsNewGameAndOffersRewriteAfterClear()
    {
        var global = GlobalBlackboard.Find("GlobalSave");
        global.SetVariableValue("isRewrite", true); // as an earlier rewrite run left it
        Assert.False(Find("Canvas/Title/RewriteButton").activeSelf);
        Assert.Equal(new Vector2(0, -60), Find<RectTransform>("Canvas/Title/StartButton").anchoredPosition);
        NewGame();
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.False(global.GetVariableValue<bool>("isRewrite"));

        SystemSaveDataController.Instance.IsClear = true; // what the story's last SetBoolToGlobalSave records
        SystemSaveDataController.Instance.WriteSystemSaveData();
        Restart();
        Assert.True(Find("Canvas/Title/RewriteButton").activeSelf);
        Assert.Equal(new Vector2(0, -140), Find<RectTransform>("Canvas/Title/StartButton").anchoredPosition);
        Assert.Equal(new Vector2(0, -220), Find<RectTransform>("Canvas/Title/LoadButton").anchoredPosition);
        Play("click Canvas/Title/RewriteButton", "wait 2");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.True(GlobalBlackboard.Find("GlobalSave").GetVariableValue<bool>("isRewrite"));
        Assert.True(Chapter.GetVariableValue<bool>("isRewrite")); // read by the story's GetBoolFromGlobalSave
        Assert.Equal(0, Player.ErrorCount);
    }

    // J2: the story shows its lines, takes a choice and runs its tasks through both chapters.
    [Fact]
    public void StoryShowsLinesTakesChoicesAndRunsItsTasks()
    {
        NewGame();
        Assert.Equal(("Yuki", "Good morning! Another sunny day."), (Speaker, Line));
        Play("mouse 0", "wait 1");
        Assert.Equal(("Classmate", "Hey - wait for me!"), (Speaker, Line));
        Play("key Space", "wait 2");                     // waits for the wave animation
        Assert.Equal(("Yuki", "Hello Sora!"), (Speaker, Line));
        Play("key Return", "wait 1");
        Assert.Equal(("Kobayashi", "Let's walk to school together."), (Speaker, Line));
        var heroine = Find<DialogueActor>("SaveParent/Heroine");
        Assert.Equal(new Color(1f, 0.6f, 0.8f, 1f), heroine.dialogueColor);
        Play("mouse 0", "wait 1");
        Assert.Equal(2, Find("Canvas/Dialogue/Options").transform.childCount);
        Play("click Canvas/Dialogue/Options/ChoiceButton(Clone)#0", "wait 1");
        Assert.Equal(("Yuki", "Great!"), (Speaker, Line));
        Assert.Equal(heroine.dialogueColor, Find<TextMeshProUGUI>("Canvas/Dialogue/Window/Text/SpeechLine(Clone)").color);
        Assert.Equal(1, Chapter.GetVariableValue<int>("affection"));

        Play("click Canvas/Extras/Chapter2", "wait 2");
        Assert.Equal("The next evening.", Line);
        Play("key Space", "wait 1", "key Space", "wait 1", "key Space", "wait 1");
        Play("click Canvas/Dialogue/Options/ChoiceButton(Clone)#1", "wait 1");
        Assert.Equal("It's a promise!", Line);
        Assert.Equal(0, Chapter.GetVariableValue<int>("affection"));
        Assert.False(GlobalBlackboard.Find("GlobalSave").GetVariableValue<bool>("hasClear"));
        Play("key Space", "wait 1");
        Assert.Equal("And so the story pauses here.", Line);
        Assert.True(GlobalBlackboard.Find("GlobalSave").GetVariableValue<bool>("hasClear"));
        Assert.True(SystemSaveDataController.Instance.IsClear);
        Play("key Space", "wait 1", "key Space");          // a line longer than the window: its first page
        Assert.StartsWith("By the way", Line);
        Play("key Space", "wait 1", "key Space");          // then its second
        Assert.StartsWith("the smell of fresh bread.", Line);
        Play("key Space", "wait 6");                       // a choice left for 5 s takes the first option
        Assert.Equal("The sky turns orange, then deep blue.", Line);
        Play("key Space", "wait 1", "click Canvas/Dialogue/Options/ChoiceButton(Clone)#1", "wait 1");
        Assert.Equal(("Yuki", "Goodnight!"), (Speaker, Line)); // saySelection: the pick is said
        Assert.Equal(0, Player.ErrorCount);
    }

    // J3: the story's music, sounds and voices play, fade, replay, pause and stop.
    [Fact]
    public void AudioPlaysFadesReplaysPausesAndStops()
    {
        var title = Find<AudioSource>("TitleMusic");                // fading in over 3 s
        Assert.True(title.isPlaying);
        Assert.InRange(title.volume, 0.05f, 0.9f);
        Play("click Canvas/Title/ConfigButton", "wait 0.5", "click Canvas/Config/SkipUnread/On", "click Canvas/Config/Back");
        Assert.Contains(Find<AudioSource>("ButtonAudioClick").playingOneShots, c => c.name == "Button"); // ButtonClickSe
        NewGame();
        Assert.True(Audio.TheAudio.isPlaying);
        Assert.Equal(("bgm_morning", 1f), (Audio.TheAudio.clip.name, Audio.TheAudio.volume)); // faded in

        Play("mouse 0");
        Assert.True(Audio.SFXAudio.isPlaying);
        Assert.Equal("sfx_door", Audio.SFXAudio.clip.name);
        Assert.Equal("v_friend_01", Audio.VoiceAudio.clip.name);
        Play("wait 2.5");
        Assert.False(Audio.VoiceAudio.isPlaying);
        Play("click Canvas/MainGameUI/ReplayVoice");
        Assert.True(Audio.VoiceAudio.isPlaying);
        Assert.Equal("v_friend_01", Audio.VoiceAudio.clip.name);

        Play("key Space", "wait 2", "key Space", "wait 1", "mouse 0", "wait 1");
        Play("click Canvas/Dialogue/Options/ChoiceButton(Clone)#0", "wait 1", "key Space");
        Assert.True(Audio.SFXAudio.isPlaying);
        Assert.Equal("sfx_rain", Audio.SFXAudio.clip.name);
        Play("wait 2");                                   // MusicController pauses: fades out over 1 s, then pauses
        Assert.Equal("The wind stops. All is quiet.", Line);
        Assert.False(Audio.TheAudio.isPlaying);
        Assert.Equal("bgm_morning", Audio.TheAudio.clip.name);
        Play("key Space", "wait 1.5");                    // MusicController continues
        Assert.True(Audio.TheAudio.isPlaying);
        Assert.Equal(1f, Audio.TheAudio.volume);

        Play("key Space", "wait 3", "key Space", "wait 1");       // after the CG line: stop SFX (0.5 s fade), video
        Assert.False(Audio.SFXAudio.isPlaying);
        Assert.Null(Audio.SFXAudio.clip);
        Play("wait 6");                                   // after the video: music stopped by name
        Assert.Equal("Night falls.", Line);
        Assert.False(Audio.TheAudio.isPlaying);
        Assert.Null(Audio.GetMusicName());
        Assert.Equal(0, Player.ErrorCount);
    }

    // J4: auto advances after its wait; skip stops at the first unread line unless set to skip those too.
    [Fact]
    public void AutoAdvancesAndSkipStopsAtUnreadLines()
    {
        NewGame();
        Play("click Canvas/MainGameUI/Auto", "wait 2");
        Assert.Equal("Good morning! Another sunny day.", Line);
        Play("wait 2");                                   // auto waits 3 s at the default speed
        Assert.Equal("Hey - wait for me!", Line);
        Play("click Canvas/MainGameUI/Auto");

        Restart();                                        // lines 1 and 2 are now read
        NewGame();
        Play("click Canvas/MainGameUI/Skip", "wait 3");
        Assert.Equal("Hello Sora!", Line);               // the first unread line stops the skip
        Assert.False(Find<UnityEngine.UI.Toggle>("Canvas/MainGameUI/Skip").isOn);

        Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Config", "wait 1", "click Canvas/Config/SkipUnread/On",
            "click Canvas/Config/Back", "wait 1");
        Assert.True(SystemSaveDataController.Instance.IsSkipUnread);
        Play("click Canvas/MainGameUI/Skip", "wait 3");
        Assert.True(Find("Canvas/Dialogue/Options").activeSelf); // skipped through unread line 4 to the choice
        Assert.Equal(0, Player.ErrorCount);
    }

    // J5: the hidden message window shows again on a click, without advancing.
    [Fact]
    public void HiddenMessageWindowShowsAgainOnClickWithoutAdvancing()
    {
        NewGame();
        Play("click Canvas/MainGameUI/Close");
        Assert.False(Find("Canvas/Dialogue/Window").activeSelf);
        Assert.False(Find("Canvas/MainGameUI").activeSelf);
        Play("mouse 0");
        Assert.True(Find("Canvas/Dialogue/Window").activeSelf);
        Assert.True(Find("Canvas/MainGameUI").activeSelf);
        Assert.Equal("Good morning! Another sunny day.", Line);
        Play("mouse 0", "wait 1");
        Assert.Equal("Hey - wait for me!", Line);
        Assert.Equal(0, Player.ErrorCount);
    }

    // J6: the backlog opens with the lines read, replays a voice and closes on a right click.
    [Fact]
    public void BacklogOpensWithLinesReplaysVoiceAndClosesOnRightClick()
    {
        NewGame();
        Play("mouse 0", "wait 2.5");                      // line 2 with its voice, played out
        Play("scroll 1");
        Assert.True(UIManager.Instance.backlog.IsOpen);
        var rows = Find("Canvas/Backlog/Scroll/Content").GetComponentsInChildren<BacklogItem>();
        Assert.Equal(new[] { "Yuki|Good morning! Another sunny day.", "Classmate|Hey - wait for me!" },
            rows.Select(r => r.nameLabel.text + "|" + r.textLabel.text));
        Assert.False(rows[0].voiceButton.gameObject.activeSelf);
        Assert.False(Audio.VoiceAudio.isPlaying);
        Play("click Canvas/Backlog/Scroll/Content/BacklogItem(Clone)#1/Voice");
        Assert.True(Audio.VoiceAudio.isPlaying);
        Assert.Equal("v_friend_01", Audio.VoiceAudio.clip.name);
        Play("mouse 1");
        Assert.False(UIManager.Instance.backlog.IsOpen);
        Assert.False(Audio.VoiceAudio.isPlaying);
        Assert.Equal("Hey - wait for me!", Line);
        Assert.Equal(0, Player.ErrorCount);
    }

    // J7: the menu toggles; its actions go through game events and confirmations.
    [Fact]
    public void MenuTogglesAndItsActionsGoThroughEventsAndConfirmations()
    {
        NewGame();
        Play("key Escape", "wait 1");
        Assert.True(Find<SettingController>("Canvas/Menu").IsOpen);
        Assert.True(Find("Canvas/Menu/Panel").activeInHierarchy);
        Play("key Escape", "wait 1");
        Assert.False(Find("Canvas/Menu").activeSelf);

        Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Save");
        Assert.Contains(Find<AudioSource>("ButtonAudioClick").playingOneShots, c => c.name == "Button"); // ButtonClickSe
        Play("wait 1");
        Assert.True(UIManager.Instance.sharedVariable.SaveLoadOpen);
        Assert.True(Find("Canvas/SaveLoad/SaveTitle").activeSelf);
        Play("click Canvas/SaveLoad/Back", "wait 1", "click Canvas/Menu/Panel/Load", "wait 1");
        Assert.True(Find("Canvas/SaveLoad/LoadTitle").activeSelf);
        Play("click Canvas/SaveLoad/Back", "wait 1");

        Play("click Canvas/Menu/Panel/Exit");
        Assert.Equal("Quit the game?", Find<TextMeshProUGUI>("Canvas/YesNo/Message").text);
        Play("click Canvas/YesNo/No", "wait 1");
        Assert.False(UIManager.Instance.yesNoDialogue.IsOpen);
        Assert.False(Player.HasQuit);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);

        Play("click Canvas/Menu/Panel/Title");
        Assert.Equal("Return to the title screen?", Find<TextMeshProUGUI>("Canvas/YesNo/Message").text);
        Play("click Canvas/YesNo/Yes", "wait 3");
        Assert.Equal("StartScene", SceneManager.GetActiveScene().name);
        Assert.Equal(0, Player.ErrorCount);
    }
}
