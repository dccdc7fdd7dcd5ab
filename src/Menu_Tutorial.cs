using AYellowpaper.SerializedCollections;
using System.Linq;
using UnityEngine;

public class Menu_Tutorial : MonoBehaviour
{
    [SerializeField]
    SerializedDictionary<TutorialStepType, StepDisplay> tutorialStepDisplays= new SerializedDictionary<TutorialStepType, StepDisplay>();

    private void Start()
    {
        HideAll();
        // Needs a TutorialDirector in the scene, or this throws a NullReferenceException.
        FindFirstObjectByType<TutorialDirector>().onTutorialCompleted.AddListener(HideAll);
    }

    /// <summary>
    /// makes sure everything is hidden
    /// </summary>
    void HideAll()
    {
        foreach (var display in tutorialStepDisplays.ToList())
        {
            display.Value.SetActive(false);
        }
    }

    /// <summary>
    /// sets the type to display, falling back to the screen display when the step type has none; the display overrides setactive.
    /// </summary>
    public void SetStep(TutorialStep step)
    {
        // Hide everything before showing one, since StepDisplay.SetActive also toggles the parent
        // and displays may share it.
        foreach (var display in tutorialStepDisplays.ToList())
        {
            display.Value.SetActive(false);
        }

        StepDisplay stepDisplay;
        // Types with no display fall back to Screen; if Screen has no entry either, the lookup
        // throws KeyNotFoundException.
        if (!tutorialStepDisplays.ContainsKey(step.stepType))
        {
            stepDisplay = tutorialStepDisplays[TutorialStepType.Screen];
        }
        else
            stepDisplay = tutorialStepDisplays[step.stepType];

        stepDisplay.SetData(step);
        stepDisplay.SetActive(true);
    }
}
