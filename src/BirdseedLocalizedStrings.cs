/*
 * Maps each bird behaviour to a fixed English display label; no locale is consulted. The branch,
 * ground and soaring variants of a behaviour often share a label, so the label alone does not tell
 * which context the bird is in.
 */
using UnityEngine;

public static class BirdseedLocalizedStrings
{
    public static string GetLocalizedStringForBehaviour(BirdBehaviorType behaviorType)
    {
        // Any enum value without a case below keeps this placeholder.
        string output = "??";
        switch (behaviorType)
        {
            case BirdBehaviorType.Branch_Perch: output = "Perching"; break;
            case BirdBehaviorType.Branch_Shy: output = "Being shy"; break;
            case BirdBehaviorType.Branch_Land: output = "Landing"; break;
            case BirdBehaviorType.Branch_Peck: output = "Pecking on a branch"; break;
            case BirdBehaviorType.Branch_Poop: output = "Pooping"; break;
            case BirdBehaviorType.Branch_Preen: output = "Preening"; break;
            case BirdBehaviorType.Branch_Shook: output = "Surprised"; break;
            case BirdBehaviorType.Branch_Sing: output = "Singing"; break;
            case BirdBehaviorType.Branch_TakeOff: output = "Taking Off"; break;
            case BirdBehaviorType.Ground_Idle: output = "On The Ground"; break;
            case BirdBehaviorType.Ground_Land: output = "Landing"; break;
            // Branch_Peck reads "Pecking on a branch" and Ground_PeckHop "Pecking on the ground",
            // while Ground_Peck gets plain "Pecking".
            case BirdBehaviorType.Ground_PeckHop: output = "Pecking on the ground"; break;
            case BirdBehaviorType.Ground_Moon: output = "Mooning"; break;
            case BirdBehaviorType.Ground_PlayDead: output = "Playing dead"; break;
            case BirdBehaviorType.Ground_Shy: output = "Being Shy"; break;
            case BirdBehaviorType.Ground_Preen: output = "Preening"; break;
            case BirdBehaviorType.Ground_Sing: output = "Singing"; break;
            case BirdBehaviorType.Ground_TakeOff: output = "Taking Off"; break;
            case BirdBehaviorType.Ground_Peck: output = "Pecking"; break;
            case BirdBehaviorType.Ground_Poop: output = "Pooping"; break;
            case BirdBehaviorType.Soaring_Idle: output = "Flying"; break;
            case BirdBehaviorType.Soaring_Sleepy: output = "Sleepy"; break;
            // Only this pooping label mentions the air, telling it apart from the branch and
            // ground pooping labels.
            case BirdBehaviorType.Soaring_Poop: output = "Pooping in the air"; break;
            case BirdBehaviorType.Water_Swim: output = "Swimming"; break;
            case BirdBehaviorType.Water_Dive: output = "Diving"; break;
            // Every Other variant yields an empty string, unlike the "??" returned for values with
            // no case.
            case BirdBehaviorType.Other: output = ""; break;
            case BirdBehaviorType.Other_1: output = ""; break;
            case BirdBehaviorType.Other_2: output = ""; break;
            case BirdBehaviorType.Other_3: output = ""; break;
            case BirdBehaviorType.Other_4: output = ""; break;
            case BirdBehaviorType.Other_5: output = ""; break;
        }
        return output;
    }
}
