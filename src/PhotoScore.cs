/*
 * BirdScore holds one bird's measurements and its TotalScore. PhotoScore keeps the bird with the
 * highest TotalScore as the main bird and every other bird in a list. Its final score is the main
 * bird's star value from ScoreManager plus the others' TotalScore sum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BirdScore
{
    public BirdDefinition Bird; 
    public int NumPointsInFrameScore;
    public string BirdID;
    public float Direction;
    public float DistFromCenter;

    //the behaviour the bird on the pic has
    public BirdBehavior BirdBehavior;

    public float DistanceMultiplier;

    /// <summary>
    /// Compared in AddBirdScore to choose the main bird and summed for the other birds.
    /// </summary>
    public int TotalScore;

    public void CalculateTotalScore()
    {
        this.TotalScore = 0;
    }
}

[Serializable]
public class PhotoScore
{
    public int NumBirds;
    public BirdScore MainBirdScore;
    public List<BirdScore> mOtherBirdScores = new List<BirdScore>();

    public PhotoScore()
    {

    }
    public PhotoScore(string fromJson)
    {

    }

    public string AsJson()
    {
        return "";
    }

    /// <summary>
    /// Ties go to the newcomer: with a main bird of 300, adding another 300 makes it the main bird
    /// and moves the old one to the others list. Every score passed in ends up either as the main
    /// bird or in that list.
    /// </summary>
    public void AddBirdScore(BirdScore birdScore)
    {
        if (MainBirdScore == null)
        {
            MainBirdScore = birdScore;
            return;
        }
        if (birdScore.TotalScore >= MainBirdScore.TotalScore)
        {
            mOtherBirdScores.Add(MainBirdScore);
            MainBirdScore = birdScore;
        }
        else
        {
            mOtherBirdScores.Add(birdScore);
        }
    }

    public int GetMainBirdScore()
    {
        // Zero with no main bird.
        return MainBirdScore != null ? ScoreManager.Instance.GetStarsForScore(this) : 0;
    }

    public int GetCompositionScore()
    {
        // Same value as GetMainBirdScore.
        return GetMainBirdScore();
    }

    public int GetEncounterScore()
    {
        return GetOtherBirdsScore();
    }

    public int GetOtherBirdsScore()
    {
        int score = 0;
        foreach (BirdScore birdScore in mOtherBirdScores)
        {
            score += birdScore.TotalScore;
        }
        return score;
    }

    public int GetFinalScore()
    {
        return GetMainBirdScore() + GetOtherBirdsScore();
    }
}
