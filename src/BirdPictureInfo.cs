/*
 * Holds one thumbnail on the results page: its photo, bird name, description and scores. Init
 * fills these in and hooks the poke button, so a press asks the owning ResultsPage to show this
 * entry in its highlight area.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BirdPictureInfo : MonoBehaviour
{
    public void Init(Texture2D photo, string name, string description, ResultsPage resultsPage)
    {

        Photo.texture = photo;
        BirdName = name;
        Description = description;
        ResultsPage = resultsPage;

        m_Button.AddAction(DisplaySelf);
    }

    public RawImage Photo;
    public string BirdName;
    public string Description;

    public ResultsPage ResultsPage;

    public BirdScore MainBird;
    public BirdScore[] AdditionalBirds;

    [SerializeField] private ButtonPokeHandler m_Button;

    void DisplaySelf()
    {
        ResultsPage.DisplayPhoto(this);
    }
}
