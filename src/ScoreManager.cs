/*
 * Turns a photo's main-bird measurements into star grades, and supplies photo-count and reward
 * values from a ScoringParameterData asset. GradeDirection and GradeViewportDistance produce the
 * raw values. DirectionScores and DistanceFromCenterScores compare those values with the asset's
 * thresholds, and GetStarsForScore combines the two checks.
 */
using UnityEngine;



public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// Returned by GetDefaultMaxPhotos when no asset is assigned.
    /// </summary>
    private int defaultBackupPhotoValue = 12;
    
    [SerializeField] private ScoringParameterData scoringParameterData;
    
    public static ScoreManager Instance;
    
    [SerializeField] bool visualizeScores;

    public bool VisualizeScores => visualizeScores;
    
    private void Awake()
    {
        // The most recent Awake wins, and earlier instances are not destroyed.
        Instance = this;
    }
    
    private void OnDrawGizmosSelected()
    {
        if (!scoringParameterData) return;

    }

    public int GetDefaultMaxPhotos()
    {
        if (!scoringParameterData)
        {
            return defaultBackupPhotoValue;
        }
        
        return scoringParameterData.DefaultNumberOfPhotos;
    }

    [System.Obsolete]
    public int GetStarsForScoreValue(int scoreValue)
    {
        return Mathf.CeilToInt(scoreValue / scoringParameterData.pointsToStarRatio);
    }

    public void SetVisualizeScores(bool value)
    {
        visualizeScores = value;
    }
    
    public float GradeDirection(Camera renderCamera, GameplayBird bird)
    {
        // Both vectors are flattened onto the horizontal plane, so pitch is ignored. The negated
        // dot is 1 when the bird faces the camera, 0 side-on and -1 facing away; for example,
        // camera (0,0,1) and bird (0,0,-1) give 1.
        var camForward = renderCamera.transform.forward;
        camForward.Scale(new Vector3(1, 0, 1));
        camForward.Normalize();
        
        var birdForward = bird.LookingAt;
        birdForward.Scale(new Vector3(1, 0, 1));
        birdForward.Normalize();


        return -Vector3.Dot(camForward, birdForward);
    }
    public float GradeViewportDistance(Camera renderCamera, GameplayBird bird)
    {
        var viewportPoint = renderCamera.WorldToViewportPoint(bird.transform.position);
        Vector3 center = new Vector3(0.5f,0.5f,0);
        
        // The Vector2 conversion drops depth, so 0 means dead centre and a corner gives about
        // 0.707.
        return Vector2.Distance(viewportPoint, center);
    }

    public int GetStarsForScore(PhotoScore score)
    {
        if (score.MainBirdScore == null) return 0;
        if (score.MainBirdScore.DistanceMultiplier <= 0) return 0;

        // A usable main bird earns one star and centring adds one. Facing the camera adds another
        // only when the bird is also centred, so a facing but off-centre bird gets 1 and a
        // centred, facing bird gets 3.
        var starCount = 1;
        if (DistanceFromCenterScores(score.MainBirdScore.DistFromCenter)) starCount++;
        if (DirectionScores(score.MainBirdScore.Direction) && DistanceFromCenterScores(score.MainBirdScore.DistFromCenter)) starCount++;
        
        return starCount;
    }
    
    public bool DirectionScores(float value)
    {
        // The threshold is inclusive, while the centre check below is strict.
        return value >= scoringParameterData.ThresholdDirection;
    }
    public bool DistanceFromCenterScores(float value)
    {
        return value < scoringParameterData.ThresholdDistFromCenter;
    }
    
    public int GetRewardBottlecapsFor(ScoringParameterData.ScoreDifficulty difficulty)
    {
        if (!scoringParameterData)
        {
            // No asset means no reward.
            return 0;
        }
        return scoringParameterData.GetRewardValueFor(difficulty);
    }
}
