/*
 * Scoring settings asset. It holds point multipliers for main and other birds, and rewards per
 * difficulty with fallbacks. It also holds a points-per-star ratio, direction and distance
 * thresholds, and a bottle-cap reward for a new bird.
 */
using System.Linq;
using AYellowpaper.SerializedCollections;
using UnityEngine;

[CreateAssetMenu(fileName = "ScoringParameterData", menuName = "Scriptable Objects/ScoringParameterData")]
public class ScoringParameterData : ScriptableObject
{

    public enum ScoreDifficulty
    {
        Easy,
        Medium,
        Hard
    }

    #region during minigame
    [Space]
    [Header("Other game Data")]
    [SerializeField]
    public int DefaultNumberOfPhotos;
    #endregion

    #region With hardcoded score
    #region MultipliersConfiguration

    [Header("Scoring Multipliers")]
    public int MultiplierMainDirectionScore = 1000;
    public int MultiplierMainDistFromCenterScore = 1000;
    public int MultiplierMainNumPointsInFrameScore = 1000;

    [Space]
    public int MultiplierOtherDirectionScore = 100;
    public int MultiplierOtherDistFromCenterScore = 100;
    public int MultiplierOtherNumPointsInFrameScore = 20;

    /// <summary>
    /// Each getter picks the main-bird value when isBirdMain is true. With defaults that is 1000
    /// for every measure, against 100, 100 and 20 for other birds.
    /// </summary>
    public int GetMultiplierDirection(bool isBirdMain)
    {
        return isBirdMain ? MultiplierMainDirectionScore : MultiplierOtherDirectionScore;
    }

    public int GetMultiplierMainDistFromCenter(bool isBirdMain)
    {
        return isBirdMain ? MultiplierMainDistFromCenterScore : MultiplierOtherDistFromCenterScore;
    }


    public int GetMultiplierMainNumPointsInFrame(bool isBirdMain)
    {
        return isBirdMain ? MultiplierMainNumPointsInFrameScore : MultiplierOtherNumPointsInFrameScore;
    }
    #endregion

    #region Rewards
    [Space]
    [Header("Rewards")]
    [SerializeField]
    SerializedDictionary<ScoreDifficulty, int> RewardValues = new();


    /// <summary>
    /// A missing difficulty falls back to the first entry the dictionary lists, and an empty
    /// dictionary to 100 with a warning. For example, with only Easy set to 50, asking for Hard
    /// returns 50.
    /// </summary>
    public int GetRewardValueFor(ScoreDifficulty difficulty)
    {
        if (RewardValues.ContainsKey(difficulty))
        {
            return RewardValues[difficulty];
        }

        if (RewardValues.Count > 0)
        {
            return RewardValues.FirstOrDefault().Value;
        }
        else
        {
            Debug.LogWarning($"[{this.GetType()}] No values set for rewards", this);
            return 100;
        }

    }

    #endregion

    #region Previous scoringMethod
    [Tooltip("How many points are needed to get a star")]
    public float pointsToStarRatio = 1000f;


    #endregion


    #region Scoring
    [Space]
    [Header("Scoring Thresholds")]

    [Tooltip("0.0f - 1.0f ; lower is easier")]
    public float ThresholdDirection = 80f / 100f;
    [Tooltip("0.0f - inf ; higher is easier")]
    public float ThresholdDistFromCenter = 20f / 100f;
    #endregion

    #endregion

    [Header("New Bird Reward Bottle Caps #")]
    public int RewardBottleCaps = 50;
}
