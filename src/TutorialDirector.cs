/*
 * Runs the tutorial as a chain of step assets. Each step change starts StartCurrentStep, which
 * closes the old step, then shows the new step in the tutorial menu, creates its interactive
 * controller and plays its timeline. Controllers call NextStep or JumpTo to move on. Past steps
 * are kept on a stack for going back, and EndTutorial tears down the controller and raises the
 * completion event. A debug input action can end the tutorial at any time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using TMPro;
using System;
using Fusion;

public class TutorialDirector : MonoBehaviour
{
    /// <summary>
    /// The flow follows StepOnSuccess links; this array is only indexed by JumpTo to set
    /// targetStep.
    /// </summary>
    public TutorialStep[] steps;
    [SerializeField]
    TutorialStep stepToStartFrom;
    [SerializeField]
    Menu_Tutorial tutorialUI;
    [SerializeField]
    int targetStep;

    public UnityEvent onTutorialCompleted;

    [SerializeField]
    TutorialStep currentStep;
    [SerializeField]
    PlayableDirector director;
    [SerializeField]
    float endTimelineOffset = 0.01f;

    [SerializeField]
    TMP_Text _timeText;

    /// <summary>
    /// NextStep pushes the steps it leaves and PreviousStep pops them. Going back does not push, so
    /// going back twice from C after A then B lands on A.
    /// </summary>
    Stack<TutorialStep> pastSteps = new Stack<TutorialStep>();

    /// <summary>
    /// NextStep, PreviousStep, JumpTo and EndTutorial stop this running transition before replacing
    /// or clearing it, so two transitions don't interleave.
    /// </summary>
    Coroutine stepCoroutine;

    [SerializeField]
    SerializableDictionary<TutorialStepType, Transform> spawnPointReferences = new SerializableDictionary<TutorialStepType, Transform>();

    [Space]
    TutorialRuntimeController currentController;

    [Header("Debug Controls")]
    [SerializeField]
    private InputActionReference skipTutorialAction;

    public void StartFromBeginning()
    {
        stepCoroutine = StartCoroutine(StartCurrentStep(stepToStartFrom));
    }

    public void NextStep()
    {
        // Before any step has started, NextStep starts from stepToStartFrom instead.
        if (currentStep == null)
        {
            JumpTo(stepToStartFrom);
            return;
        }

        // The step is pushed even when the tutorial then ends.
        pastSteps.Push(currentStep);

        if(stepCoroutine != null)
            StopCoroutine(stepCoroutine);
        //there is some other condition that should happen in the case of the end of tutorial
        if (currentStep.completeTutorial || currentStep.StepOnSuccess == null)
        {
            // A step flagged completeTutorial, or one without a success link, ends the tutorial
            // instead of advancing.
            EndTutorial();
            return;
        }


        stepCoroutine = StartCoroutine(StartCurrentStep(currentStep.StepOnSuccess));
    }

    public void PreviousStep()
    {
        // With nothing to go back to, the call does nothing.
        if (pastSteps.Count == 0)
            return;

        if (stepCoroutine != null)
            StopCoroutine(stepCoroutine);
        stepCoroutine = StartCoroutine(StartCurrentStep(pastSteps.Pop()));
    }

    public void PauseStep()
    {
        if (currentStep)
        {
            if (director.state == PlayState.Playing)
            {
                director.Pause();
            }
            else if (director.state == PlayState.Paused)
            {
                director.Play();
            }
        }
    }

    public Transform GetSpawnPointOf(TutorialStepType stepType)
    {
        if (spawnPointReferences.ContainsKey(stepType))
        {
            return spawnPointReferences[stepType];
        }

        // Falls back to the director's own transform when no spawn point is set for that step
        // type.
        return this.transform;
    }

    [Obsolete]
    public void JumpTo(int stepIndex)
    {
        // An out-of-range index is ignored; for example, index 3 with three steps does nothing.
        if (stepIndex < 0 || steps.Length <= stepIndex)
            return;

        targetStep = stepIndex;
        if (stepCoroutine != null)
            StopCoroutine(stepCoroutine);

        TutorialStep step = steps[stepIndex];
        stepCoroutine = StartCoroutine(StartCurrentStep(step));
    }

    public void JumpTo(TutorialStep step)
    {
        Debug.Log($"[{this.GetType()}] Skipping to", this);

        if (stepCoroutine != null)
            StopCoroutine(stepCoroutine);

        // IndexOf gives -1 for a step that is not in steps, so targetStep can be -1.
        targetStep = Array.IndexOf(steps, step);
        stepCoroutine = StartCoroutine(StartCurrentStep(step));
    }


    /// <summary>
    /// Ends the current step before starting upcoming. The old controller is told it ended and is
    /// destroyed before a new one is created, and a playing timeline is parked just before its end.
    /// </summary>
    public IEnumerator StartCurrentStep(TutorialStep upcoming)
    {

        // Skipped for the first step, when nothing is current yet.
        if (currentStep != null)
        {
            if (currentController != null) //if we have an interactive step...
            {
                currentController.OnStepEnded(); //let it know this is it's end
                Destroy(currentController.gameObject);
            }

            // A timeline still playing is moved to endTimelineOffset before its end and paused;
            // for example, a 10 s timeline with offset 0.01 is parked at 9.99 s.
            if (director.state == PlayState.Playing) //we are not there yet, pause and catch up
            {
                director.time = director.playableAsset.duration - endTimelineOffset;
                director.Pause();
            }


            if (currentStep.onCompleteMilestone != null)

            {
                Debug.Log($"[{this.GetType()}] Adding milestone progress to {currentStep.onCompleteMilestone.GetDescription()} from start currentStep", this);

                // Marks the step's milestone as fully done by setting its progress to the amount
                // it needs.
                MilestoneManager.Instance.SetProgressForMilestone(currentStep.onCompleteMilestone, currentStep.onCompleteMilestone.ProgressNeeded, MilestoneType.Progression);
            }

            yield return new WaitForSeconds(endTimelineOffset);
        }

        // Each yield null waits one frame, so the menu update, controller creation and timeline
        // start happen on separate frames.
        yield return null;
        //check that we can still step forwards
        if (upcoming == null)
        {
            // A null upcoming step ends the tutorial; for example, a controller failing a step
            // that has no StepOnFailure ends up here.
            EndTutorial();
            yield break;
        }

        currentStep = upcoming;

        tutorialUI.SetStep(currentStep);
        yield return null;

        //if the step has some interactive controller, create it.
        if (currentStep.interactiveHelperClass != null)
        {
            // The controller is parented under the director and gets this director for its
            // callbacks; the next step change or EndTutorial destroys it.
            currentController = Instantiate(currentStep.interactiveHelperClass, transform);
            currentController.Initialize(currentStep, this);
        }
        yield return null;

        //if it has a timeline, play it
        if (currentStep.timelineReference != null)
        {
            director.playableAsset = currentStep.timelineReference;
            // The timeline restarts from zero each time its step starts.
            director.time = 0;  
            director.Play();
        }

        yield return null;
        yield return null;
    }


    public void EndTutorial()
    {
        if (currentController != null)
        {
            currentController.OnStepEnded();
            Destroy(currentController.gameObject);
        }
        // A step still starting would go on to read the cleared currentStep.
        if (stepCoroutine != null)
            StopCoroutine(stepCoroutine);
        // Listeners run before currentStep is cleared.
        onTutorialCompleted.Invoke();
        currentStep = null;
        stepCoroutine = null;
    }

    void OnEnable()
    {
        if (skipTutorialAction != null)
        {
            // The action is enabled here, and OnDisable unsubscribes before disabling it, so
            // handlers don't pile up across enable cycles.
            skipTutorialAction.action.Enable();
            skipTutorialAction.action.performed += OnSkipTutorialPerformed;
        }
    }

    void OnDisable()
    {
        if (skipTutorialAction != null)
        {
            skipTutorialAction.action.performed -= OnSkipTutorialPerformed;
            skipTutorialAction.action.Disable();
        }
    }

    void OnSkipTutorialPerformed(InputAction.CallbackContext ctx)
    {
        // Ends the tutorial directly from whatever step is current.
        EndTutorial();
    }
}
