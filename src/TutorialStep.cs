/*
 * Editor-created data for one tutorial step: what the tutorial menu shows, an optional timeline, a
 * milestone and an interactive controller prefab, and the links the director follows on success or
 * failure.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

[CreateAssetMenu(fileName = "Tutorial_", menuName = "Scriptable Objects/Tutorial/Tutorial Step", order = 1)]
public class TutorialStep : ScriptableObject
{
    public UnityEngine.Playables.PlayableAsset timelineReference;

    public Milestone onCompleteMilestone;

    public AudioCueType voiceNarationCue;

    [Header("TEXT")]
    public string titleText;
    [TextArea(5, 50)]
    public string descText;

    [Header("IMAGES")]
    public Sprite imageSprite;

    [Header("VIDEO")]
    public VideoClip video;

    public TutorialStepType stepType;

    [SerializeField]
    public TutorialRuntimeController interactiveHelperClass;

    /// <summary>
    /// A null StepOnSuccess ends the tutorial just as completeTutorial does; a null StepOnFailure
    /// ends it when a controller fails the step.
    /// </summary>
    public TutorialStep StepOnSuccess, StepOnFailure;
    public TutorialStepButtonOptions ButtonOptions;

    [SerializeField]
    TimeSpan timeSpan;

    [Header("FLOW CONTROL")]
    public bool completeTutorial;

    /// <summary>
    /// Seconds without action before the controller fails the step; the default -1, or 0, turns the
    /// timeout off.
    /// </summary>
    [Header("INTERACTIVITY")]
    public float InnactionFailureTime = -1;

}
