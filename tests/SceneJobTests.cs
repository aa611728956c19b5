// Jobs J15-J21 of issue 10: scene transitions, exit, achievements, window, screenshots, pointer effects, scene helpers.
using System;
using System.IO;
using GameProject;
using ScreenLayout;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SceneJobTests : GameTest
{
    /// <summary>
    /// Name of the active scene, read fresh on each access.
    /// </summary>
    static string Active => SceneManager.GetActiveScene().name;

    /// <summary>
    /// True only when the Steam call succeeds and the achievement is set.
    /// </summary>
    static bool Achieved(string name) => SteamUserStats.GetAchievement(name, out bool done) && done;

    /// <summary>Plays the story as a player would (click on, first choice at a choice) until done holds.</summary>
    static void Advance(Func<bool> done)
    {
        // Capped at 80 steps so a story that never reaches the goal fails the assertion below
        // instead of looping forever.
        for (int i = 0; i < 80 && !done(); i++)
        {
            var choice = Player.Find("Canvas/Dialogue/Options/ChoiceButton(Clone)");
            // A visible choice button takes the click; otherwise a left click advances and one
            // second passes.
            if (choice != null && choice.activeInHierarchy) Play("click Canvas/Dialogue/Options/ChoiceButton(Clone)");
            else Play("mouse 0", "wait 1");
        }
        Assert.True(done());
    }

    static void StartGame()
    {
        // Waits 2 s for the black fade and the load, then checks that GameScene is active.
        Play("click Canvas/Title/StartButton", "wait 2");
        Assert.Equal("GameScene", Active);
    }

    // J15: the black fade covers the load; chapter 1 ends through ClearScene (Day2) into GameScene2, which ends at the title.
    [Fact]
    public void TransitionsFadeThroughClearSceneToChapter2AndTitle()
    {
        Play("click Canvas/Title/StartButton");
        var black = Find<Image>("BlackCanvas(Clone)/Black");
        // The alpha taken right after the click is compared with the alpha 0.3 s later, to show
        // the black is rising and is not yet full while StartScene is still active.
        float early = black.color.a;
        Player.Run(0.3f);
        Assert.True(early > 0f && black.color.a > early && black.color.a < 1f);
        Assert.Equal("StartScene", Active);
        Player.Run(1f);
        Assert.Equal("GameScene", Active);
        // The Unity object's bool operator confirms the Image still exists, since the black is
        // fading out over the new scene.
        Assert.True(black && black.color.a > 0f && black.color.a < 1f); // fading out over the new scene
        Player.Run(1f);
        Assert.Null(Player.Find("BlackCanvas(Clone)"));

        Advance(() => Active == "ClearScene");
        // One frame lets the Clear animator enter its Day2 state.
        Player.Step();
        Assert.True(Find<Animator>("Canvas/Clear").GetCurrentAnimatorStateInfo(0).IsName("Day2"));
        Advance(() => Active == "GameScene2");
        Assert.Contains("Chapter 2", Player.Screen());
        Advance(() => Active == "StartScene");
        Player.Run(1f);
        Assert.Contains("StartButton", Player.Screen());
        StartGame();
        // Restart goes back to the first line; LoadTitle returns to StartScene.
        Play("mouse 0", "wait 1", "click Canvas/Extras/Restart", "wait 2");
        Assert.Equal("Good morning! Another sunny day.", Line);
        Play("click Canvas/Extras/LoadTitle", "wait 1");
        Assert.Equal("StartScene", Active);
        // Only one InstanceTag object may exist after coming back to the title, so returning must
        // not duplicate it.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<InstanceTag>());
        Assert.Equal(0, Player.ErrorCount);
    }

    // J16: Exit asks first; No keeps the game running, Yes quits.
    [Fact]
    public void ExitAsksAndQuitsOnlyOnYes()
    {
        Play("click Canvas/Title/ExitButton");
        Assert.False(Player.HasQuit);
        Assert.Equal("Quit the game?", Find<TMPro.TextMeshProUGUI>("Canvas/YesNo/Message").text);
        Play("click Canvas/YesNo/No");
        Assert.False(Player.HasQuit);
        Assert.False(Find("Canvas/YesNo").activeSelf);
        Play("click Canvas/Title/ExitButton", "click Canvas/YesNo/Yes");
        Assert.True(Player.HasQuit);
        Assert.Equal(0, Player.ErrorCount);

        Restart();
        Play("quit", "click Canvas/Title/StartButton", "wait 2"); // closing the window asks too; the dialog covers the title
        Assert.Equal("StartScene", Active);
        // In game the Extras Quit button asks too; No keeps the game running, and only Yes quits.
        Play("click Canvas/YesNo/No", "click Canvas/Title/StartButton", "wait 2", "click Canvas/Extras/Quit");
        Assert.False(Player.HasQuit);
        Play("click Canvas/YesNo/Yes");
        Assert.True(Player.HasQuit);
        Assert.Equal(0, Player.ErrorCount);
    }

    // J17: the story's UnlockAchTask sets ch01; the title's ClearAchButton clears it.
    [Fact]
    public void AchievementUnlockedByStoryClearedAtTitle()
    {
        StartGame();
        Assert.False(Achieved("ch01"));
        // Plays through the opening video first, then on until the story's task sets ch01.
        Advance(() => Program.Status().Contains("[video] op_movie"));
        Advance(() => Achieved("ch01"));
        Assert.Contains("[achievements] ch01\n", Program.Status());
        Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Title", "click Canvas/YesNo/Yes", "wait 2");
        Assert.Equal("StartScene", Active);
        Assert.True(Achieved("ch01"));
        Play("click Canvas/Title/ClearAchButton");
        Assert.False(Achieved("ch01"));
        // The status text reads "none" once the title button has cleared ch01.
        Assert.Contains("[achievements] none", Program.Status());
        Assert.Equal(0, Player.ErrorCount);
    }

    // J18: the settings' window presets and fullscreen; the title's screen-mode toggles, kept across a restart.
    [Fact]
    public void WindowModesAndScreenModeTogglesKeptAcrossARestart()
    {
        // 720p is windowed at 1280×720 and is stored as the window mode.
        Play("click Canvas/Title/ConfigButton", "wait 0.5", "click Canvas/Config/WindowMode/720p");
        Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        Assert.Equal(WindowModeType.Window720p, SystemSaveDataController.Instance.WindowModeType);
        // Full screen on gives 1920×1080 and sets IsFullscreen.
        Play("click Canvas/Config/Fullscreen/On");
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.True(SystemSaveDataController.Instance.IsFullscreen);
        Play("click Canvas/Config/Back");

        // Switching the title toggles to full screen and back gives the saved 720p window again.
        Play("click Canvas/ScreenMode/FullScreen", "click Canvas/ScreenMode/Windowed");
        Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        Assert.False(Find<Toggle>("Canvas/ScreenMode/FullScreen").isOn);
        Restart();
        Assert.False(SystemSaveDataController.Instance.IsFullscreen);
        Assert.True(Find<Toggle>("Canvas/ScreenMode/Windowed").isOn);
        Assert.False(Find<Toggle>("Canvas/ScreenMode/FullScreen").isOn);
        // Dragging the window to 16:10 first moves the logo to the 340 used for 16:10 screens.
        Play("key Space", "key Space", "wait 1.2", "resize 1728 1080"); // the logo shows; the player drags the window to 16:10
        Assert.Equal(340f, Find<RectTransform>("Canvas/Title/Logo").anchoredPosition.y);
        // After 0.5 s the window is snapped back to 16:9 at 1920×1080.
        Play("wait 0.5");                                               // FixedAspectRatio makes it 16:9 again
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        Assert.Equal(0, Player.ErrorCount);
    }

    // J19: the menu's 694x390 thumbnail is saved as a PNG beside the save; Extras/Screenshot writes CameraScreenshot.png.
    [Fact]
    public void ScreenshotsForSaveAndCamera()
    {
        StartGame();
        Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Save", "wait 1", "click Canvas/SaveLoad/Slots/Slot0/NoData/Empty");
        var save = SaveDataController.GetPath("saveData0");
        Assert.True(File.Exists(save));
        var thumb = new Texture2D(1, 1);
        // The thumbnail PNG sits beside the save file, with ".png" appended to its path, and
        // decodes to 694×390.
        Assert.True(thumb.LoadImage(File.ReadAllBytes(save + ".png")));
        Assert.Equal((694, 390), (thumb.width, thumb.height));
        Assert.Equal(694, Find<RawImage>("Canvas/SaveLoad/Slots/Slot0/Bottom/Thumbnail").texture.width);

        Play("click Canvas/SaveLoad/Back", "wait 1", "key Escape", "wait 1", "click Canvas/Extras/Screenshot");
        var shot = new Texture2D(1, 1);
        // Written under Application.dataPath, at 640×360.
        Assert.True(shot.LoadImage(File.ReadAllBytes(Path.Combine(Application.dataPath, "CameraScreenshot.png"))));
        Assert.Equal((640, 360), (shot.width, shot.height));
        Assert.Equal(0, Player.ErrorCount);
    }

    // J20: the cursor grows over a button; background and head follow the pointer; Stay counts down.
    [Fact]
    public void PointerEffectsFollowAndCountDown()
    {
        Play("move 400 300", "hover Canvas/Title/StartButton");
        var cursor = Find("Canvas/DynamicCursor").transform;
        // Over a button the cursor grows to 1.5 and stays at the pointer position.
        Assert.Equal(1.5f, cursor.localScale.x, 3);
        Assert.Equal(new Vector3(400, 300, 0), cursor.position);

        StartGame();
        // The centre position (960, 540) is the reference; moving by (480, 270) shifts the
        // background by (10, 5) and sets the head to (1.5, 1.5).
        Play("move 960 540");
        var bg = Find("SaveParent/Background").transform.position;
        Play("move 1440 810");
        Assert.Equal(bg + new Vector3(10, 5, 0), Find("SaveParent/Background").transform.position);
        Assert.Equal(new Vector3(1.5f, 1.5f, 0), Find("SaveParent/Heroine/Head").transform.localPosition);

        var stay = Find<ButtonTriggerStay>("Canvas/Extras/Stay");
        // After the two clicks the countdown must read 6 − 12 / 60 = 5.8, which is 0.2 s already
        // counted; after 6 s it stops at 0.
        Play("click Canvas/Extras/Stay", "click Canvas/Extras/Stay");
        Assert.True(stay.isCounting);
        Assert.Equal(6f - 12 / 60f, stay.countdown, 3);
        Player.Run(6f);
        Assert.False(stay.isCounting);
        Assert.Equal(0f, stay.countdown);
        Assert.Equal(0, Player.ErrorCount);
    }

    /// <summary>
    /// Added to Canvas/Extras to record the name passed to a SendTrigger message there.
    /// </summary>
    sealed class StageReceiver : MonoBehaviour
    {
        public string got;
        void SendTrigger(string name) => got = name;
    }

    // J21: WarningAnim, DaytimeSet into the save, and the small Extras helpers.
    [Fact]
    public void SceneHelpersAct()
    {
        // The first Space shows the notice, and the second ends the warning and shows the logo
        // about 1 s later.
        Assert.False(Find("Canvas/Warning/Notice").activeSelf);
        Play("key Space");
        Assert.True(Find("Canvas/Warning/Notice").activeSelf);
        Assert.False(Find("Canvas/Title/Logo").activeSelf);
        Play("key Space", "wait 1.1");
        Assert.True(Find("Canvas/Title/Logo").activeSelf);
        Assert.False(Find("Canvas/Warning").activeSelf);

        StartGame();
        Play("click Canvas/Extras/Dusk");
        // Dusk is stored in BackgroundDayTime.dayset and is written into the save.
        Assert.Equal(DayTimeSet.Dusk, BackgroundDayTime.dayset);
        Play("key Escape", "wait 1", "click Canvas/Menu/Panel/Save", "wait 1", "click Canvas/SaveLoad/Slots/Slot0/NoData/Empty");
        Assert.Equal(DayTimeSet.Dusk, SaveDataController.GetSaveData(SaveDataController.GetPath("saveData0"), "saveData0").daytime);
        Play("click Canvas/SaveLoad/Back", "wait 1", "key Escape", "wait 1");

        // NextStage sends "Stage2" to the receiver added above.
        var receiver = Find("Canvas/Extras").AddComponent<StageReceiver>();
        Play("click Canvas/Extras/NextStage");
        Assert.Equal("Stage2", receiver.got);
        Play("click Canvas/Extras/ToggleGirl");
        Assert.False(Find("Canvas/Extras/Girl").activeSelf);
        Play("click Canvas/Extras/Bubble");
        // The Bubble button removes itself; Portrait is set to 256×128.
        Assert.Null(Player.Find("Canvas/Extras/Bubble"));
        Assert.Equal(new Vector2(256, 128), Find<RectTransform>("Canvas/Extras/Portrait").sizeDelta);

        var camera = Find("Main Camera").transform;
        // The camera's rest position is taken before shaking, so the shake must return to exactly
        // this point.
        var rest = camera.position;
        Play("click Canvas/Extras/Shake", "wait 0.05", "click Canvas/Extras/Shake", "wait 0.5");  // again mid-shake
        Assert.NotEqual(rest, camera.position);
        Play("wait 1");
        Assert.Equal(rest, camera.position);
        Assert.Equal(0, Player.ErrorCount);
    }
}
