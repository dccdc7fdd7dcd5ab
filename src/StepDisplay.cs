/*
 * UI panel that shows one tutorial step. SetData stores the step and refreshes the title,
 * description, image, video and navigation buttons from it. The image and video objects are hidden
 * when the step has none, and the buttons follow the step's button flags. SetActive shows or hides
 * the panel together with its parent object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using System;
using UnityEngine.EventSystems;

public class StepDisplay : MonoBehaviour, IUIListElement<TutorialStep>
{
    [SerializeField]
    Image _displayImage;
    [SerializeField]
    TMP_Text _titleText;
    [SerializeField]
    TMP_Text _descText;
    [SerializeField]
    VideoPlayer _videoPlayer;

    TutorialStep step;

    [SerializeField]
    Button _nextButton;
    [SerializeField]
    Button _prevButton;

    //scene reference component
    [SerializeField]
    Transform _referencePointForSpawning;

    public virtual void SetData(TutorialStep step, Action<TutorialStep> callback = null)
    {
        this.step = step;

        UpdateVisuals();
    }

    public virtual void UpdateVisuals()
    {
        _titleText.text = step.titleText;
        _descText.text = step.descText;

        _displayImage.gameObject.SetActive(step.imageSprite != null);
        _displayImage.sprite = step.imageSprite;

        // The video player is optional; a missing next or previous button is skipped the same way.
        if (_videoPlayer)
        {
            _videoPlayer.gameObject.SetActive(step.video != null);
            _videoPlayer.clip = step.video;
        }


        if (_nextButton)
            _nextButton.gameObject.SetActive(step.ButtonOptions.HasFlag(TutorialStepButtonOptions.Next));
        if (_prevButton)
            _prevButton.gameObject.SetActive(step.ButtonOptions.HasFlag(TutorialStepButtonOptions.Back));

        // Select this display in the event system
        EventSystem.current.SetSelectedGameObject(gameObject);
    }
    public virtual void SetActive(bool active)
    {
        gameObject.SetActive(active);
        // Requires a parent transform, because the parent object is shown and hidden together with
        // this display.
        transform.parent.gameObject.SetActive(active);
    }

    public void ClearData()
    {

    }
}
