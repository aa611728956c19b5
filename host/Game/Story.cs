// The story: one short dialogue graph per chapter, built in code as the NodeCanvas editor would hold it. Together the
// chapters pass through SayNode2 (localized keys, voices, a [variable] bracket), MultipleChoiceNode and every ActionTask.
using System;
using System.Collections.Generic;
using LoveStoryProject;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;
using UnityEngine;

/// <summary>The scene objects a chapter's graph points at.</summary>
internal sealed class Stage
{
    public DialogueActor Heroine, Friend;
    public Animator HeroineAnim, FriendAnim, BackgroundAnim, CgAnim, TitleAnim, EndingAnim;
}

internal static class Story
{
    /// <summary>
    /// Builds one chapter's tree. The actor names registered here must match the actorName strings
    /// that Say and Choice write into nodes. Chapter 1 gets its own script; any other value,
    /// including 0 or 3, builds chapter 2.
    /// </summary>
    public static DialogueTree Chapter(int chapter, Stage s)
    {
        var g = new Script();
        g.Tree.SetActorReference("Heroine", s.Heroine);
        g.Tree.SetActorReference("Friend", s.Friend);
        // Both chapter builders read fields of the Stage. StoryScenes.Build calls this only after
        // stage.EndingAnim is set, because the last node of either chapter triggers that animator.
        if (chapter == 1) Chapter1(g, s);
        else Chapter2(g, s);
        return g.Tree;
    }

    /// <summary>
    /// Each call appends one node after the previous ones. After the Choice, the rain audio node is
    /// connected from the last node of both branches, so the two paths meet again there.
    /// </summary>
    static void Chapter1(Script g, Stage s)
    {
        g.Do(new ChangeDialogueActorDisplayName { targetActor = s.Heroine, localizationKey = "name_heroine" });
        g.Do(new ChangeDialogueActorDisplayName { targetActor = s.Friend, localizationKey = "name_friend" });
        g.Do(Trigger(s.TitleAnim, "Show"));                      // FadeTextAction.Show by animation event
        g.Do(new PlayAudioTask { audioName = "bgm_morning", playAsMusic = true, loop = true, fadeInTime = 1f, fadeOutTime = 1f });
        // Copies the global save flag into the chapter blackboard's bool of the same name. Bound
        // only names the variable, so a blackboard variable "isRewrite" has to exist, as
        // StoryScenes.Build adds it.
        g.Do(new GetBoolFromGlobalSave { GlobalParamName = "isRewrite", boolParam = Bound<bool>("isRewrite") });
        g.Say("Heroine", "ch1_line1");
        g.Do(new PlayAudioTask { audioName = "sfx_door" });
        // The optional third argument is a voice clip name; Say passes it through Assets.Voice
        // into the statement.
        g.Say("Friend", "ch1_line2", "v_friend_01");
        var wave = Trigger(s.HeroineAnim, "Wave");                // Wave / Wave_ying / Wave_ri by language
        wave.IsMultipleLanguage = true;
        wave.NeedWaitingFor = true;
        g.Do(wave);
        g.Do(new PlayAudioTask { audioName = "v_heroine_01", playAsVoice = true });
        g.Say("Heroine", "ch1_line3");                            // "... [playerName] ..."
        g.Do(new SetDialogueColor { targetActor = s.Heroine, newColor = Assets.Pink });
        // The friend's display name switches to a second localization key partway through the
        // scene. Her earlier lines show the first name.
        g.Do(new ChangeDialogueActorDisplayName { targetActor = s.Friend, localizationKey = "name_friend_real" });
        g.Do(Trigger(s.FriendAnim, "Smile"));                    // her grey skeleton fades back to white
        g.Say("Friend", "ch1_line4");
        g.Choice("Heroine", "ch1_choice_a", "ch1_choice_b",
            () =>
            {
                // Only option A raises the blackboard int "affection", which starts at 0 in
                // StoryScenes.Build.
                g.Do(new IncrementInt { increment = 1, targetValue = Bound<int>("affection") });
                g.Say("Heroine", "ch1_branch_a");
            },
            () =>
            {
                g.Do(new AddBacklogTask { ActorName = "", Text = "……" });
                g.Say("Heroine", "ch1_branch_b");
            });
        g.Do(new PlayAudioTask { audioName = "sfx_rain", loop = true, fadeInTime = 0.5f });
        g.Do(new PlayAudioTask { audioName = "sfx_chime", useNewSFX = true });
        // Waits one second after the chime starts before the music volume is halved.
        g.Do(new DelayAction { delayTime = 1f });
        g.Do(new SetVolumeTask { isMusic = true, volume = 0.5f });
        g.Do(new MusicController { StopMusic = true });           // pause (fades out over 1 s)
        g.Say("Heroine", "ch1_line5");
        g.Do(new MusicController { StopMusic = false });          // continue
        g.Do(new OnClickNextTask());
        g.Do(Trigger(s.CgAnim, "ShowCg1"));                      // CgController.LoadCg1 behind the black fade
        g.Do(new UnlockCgTask { fileName = "cg_01a" });
        g.Do(new DelayAction { delayTime = 1.2f });
        g.Say("Heroine", "ch1_line6");
        g.Do(Trigger(s.CgAnim, "HideCg"));                       // CgController.CGEnd
        g.Do(new StopAudioTask { isMusic = false, fadeOutTime = 0.5f });
        g.Do(new PlayVideoAction { fileName = "op_movie" });
        g.Do(new StopAudioTask { StopName = "bgm_morning", fadeOutTime = 1f });
        g.Do(new UnlockAchTask { achName = "ch01" });
        g.Do(Trigger(s.BackgroundAnim, "Night"));                // DaytimeSet.SetNight
        g.Say("Heroine", "ch1_line7");
        g.Do(Trigger(s.EndingAnim, "ToClear"));                  // SceneBlackJump.DoLoad -> ClearScene -> GameScene2
    }

    /// <summary>
    /// Chapter 2 reads hasClear from the global save near its start and writes it back as true
    /// before its last lines. Any later read of the global flag therefore sees true.
    /// </summary>
    static void Chapter2(Script g, Stage s)
    {
        g.Do(Trigger(s.TitleAnim, "Show"));
        g.Do(new PlayAudioTask { audioName = "bgm_evening", playAsMusic = true, loop = true, fadeInTime = 1f, fadeOutTime = 1f });
        g.Do(new GetBoolFromGlobalSave { GlobalParamName = "hasClear", boolParam = Bound<bool>("hasClear") });
        g.Say("Heroine", "ch2_line1");
        g.Say("Heroine", "ch2_line2", "v_heroine_02");           // voice and [playerName]
        g.Do(Trigger(s.CgAnim, "ShowCg2"));                      // CgController.LoadCg2NoFade
        g.Do(new UnlockCgTask { fileName = "cg_02a" });
        g.Say("Friend", "ch2_line3");
        g.Choice("Heroine", "ch2_choice_a", "ch2_choice_b",
            () =>
            {
                g.Do(new IncrementInt { increment = 1, targetValue = Bound<int>("affection") });
                g.Say("Heroine", "ch2_branch_a");
            },
            () =>
            {
                // Option B unlocks a second CG file instead of changing affection.
                g.Do(new UnlockCgTask { fileName = "cg_01b" });
                g.Say("Heroine", "ch2_branch_b");
            });
        g.Do(Trigger(s.CgAnim, "HideCgNoFade"));                 // CgController.CGEndNoFade
        g.Do(new SetBoolToGlobalSave { GlobalParamName = "hasClear", value = true });
        g.Do(new UnlockAchTask { achName = "ch02" });
        g.Do(new StopAudioTask { isMusic = true, fadeOutTime = 1f });
        g.Say("Heroine", "ch2_line4");
        g.Say("Friend", "ch2_long");                              // longer than the window: shown a page at a time
        g.Choice("Heroine", "ch2_wait_a", "ch2_wait_b",            // unanswered for 5 s, the first is picked
            () => g.Say("Heroine", "ch2_wait_branch_a"), () => g.Say("Heroine", "ch2_wait_branch_b"), availableTime: 5f);
        // With two empty branches, ends becomes the choice node listed twice. The next node
        // therefore gets two connections from it, one per option, and either pick leads on to the
        // ending trigger.
        g.Choice("Heroine", "ch2_say_a", "ch2_say_b", () => { }, () => { }, saySelection: true); // the pick is said
        g.Do(Trigger(s.EndingAnim, "ToTitle"));                  // BlackJumpAndSceneLoader -> StartScene
    }

    /// <summary>
    /// Every scene change and CG in both chapters goes through this helper, which only names a
    /// trigger on the given animator.
    /// </summary>
    static SetAnimatorTrigger Trigger(Animator animator, string trigger)
        => new SetAnimatorTrigger { targetAnimator = animator, triggerName = trigger };

    /// <summary>
    /// The parameter carries no value of its own, only the name of a blackboard variable.
    /// </summary>
    static BBParameter<T> Bound<T>(string variable) => new BBParameter<T> { name = variable };

    /// <summary>Adds nodes one after another; after a choice the next node joins every branch.</summary>
    sealed class Script
    {
        /// <summary>
        /// The tree Chapter returns once the chapter's nodes are added.
        /// </summary>
        public readonly DialogueTree Tree = new DialogueTree();
        /// <summary>
        /// The nodes that the next added node is connected from. It is empty at the start, so the
        /// first node gets no incoming connection. After a choice it holds the last node of each
        /// branch.
        /// </summary>
        List<DTNode> ends = new List<DTNode>();

        /// <summary>
        /// Adds a node, connects every current end to it, then makes it the only end. Example:
        /// after a choice whose branches end in say nodes A and B, ends is [A, B]; the next Do
        /// links A→node and B→node, and ends becomes [node].
        /// </summary>
        T Next<T>() where T : DTNode, new()
        {
            var node = Tree.AddNode<T>();
            foreach (var end in ends) Tree.ConnectNodes(end, node);
            ends = new List<DTNode> { node };
            return node;
        }

        public void Do(ActionTask task) => Next<ActionNode>().action = task;

        public void Say(string actor, string key, string voice = null)
        {
            // The localization key serves three purposes here: the MultipleLanguageShow key, the
            // statement's text, and the source of the flag that turns multi-language display on.
            var say = Next<SayNode2>();
            say.actorName = actor;
            say.MultipleLanguageString = true;
            say.MultipleLanguageShow = key;
            // A null voice leaves the statement without audio; otherwise the clip comes from
            // Assets.Voice.
            say.statement = new Statement(key, voice == null ? null : Assets.Voice(voice));
        }

        /// <summary>A two-way choice: connection i of the choice node leads into branch i.</summary>
        public void Choice(string actor, string keyA, string keyB, Action branchA, Action branchB, float availableTime = 0,
            bool saySelection = false)
        {
            var choice = Next<MultipleChoiceNode>();
            choice.actorName = actor;
            // The default of 0 is passed unchanged; chapter 2's waiting choice passes 5.
            choice.availableTime = availableTime;
            choice.saySelection = saySelection;
            // Writes the option list by member name through Inspector.Set. Order A then B has to
            // match the branch loop below, so that option i uses connection i.
            Inspector.Set(choice, "availableChoices", new List<MultipleChoiceNode.Choice> { Option(keyA), Option(keyB) });
            var joined = new List<DTNode>();
            // Each branch starts from ends = [choice], so the first node a branch adds becomes the
            // choice node's next outgoing connection. The loop order A, B therefore fixes the
            // connection order.
            foreach (var branch in new[] { branchA, branchB })
            {
                ends = new List<DTNode> { choice };
                branch();
                joined.AddRange(ends);
            }
            // The ends of both branches become the ends together, so the node added after the
            // choice joins both paths.
            ends = joined;
        }

        /// <summary>
        /// The statement's text is the key itself; the actual display text comes through the
        /// localization key.
        /// </summary>
        static MultipleChoiceNode.Choice Option(string key)
            => new MultipleChoiceNode.Choice(new Statement(key)) { useLocalizedText = true, localizationKey = key };
    }
}
