/*
 * A NodeCanvas action that applies a color to a DialogueActor. It fails when the actor is missing
 * and succeeds at once otherwise.
 */
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Dialogue")]
[Description("Set the dialogue color of a DialogueActor.")]
public class SetDialogueColor : ActionTask
{
    [RequiredField]
    public BBParameter<DialogueActor> targetActor;
    [RequiredField]
    public BBParameter<Color> newColor;

    protected override void OnExecute()
    {
        DialogueActor actor = targetActor.value;
        if (actor == null)
        {
            Debug.LogWarning("SetDialogueColor: targetActor is null.");
            EndAction(false);
            return;
        }
        // newColor is passed on as it is, alpha included.
        actor.SetDialogueColor(newColor.value);
        EndAction(true);
    }
}
