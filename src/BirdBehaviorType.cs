/// <summary>
/// Bird behaviours named with a category prefix, plus six Other slots; Branch_Perch, listed first,
/// has value 0.
/// </summary>
public enum BirdBehaviorType
{
    Branch_Perch,
    Branch_Shy,
    Branch_Land,
    Branch_Peck,
    Branch_Poop,
    Branch_Preen,
    Branch_Shook,
    Branch_Sing,
    Branch_TakeOff,
    Ground_Idle,
    Ground_Land,
    Ground_PeckHop,
    Ground_Moon,
    Ground_PlayDead,
    Ground_Shy,
    Ground_Preen,
    Ground_Sing,
    Ground_TakeOff,
    Ground_Peck,
    Ground_Poop,
    Soaring_Idle,
    Soaring_Sleepy,
    Soaring_Poop,
    Water_Swim,
    Water_Dive,
    Other,
    Other_1,
    Other_2,
    Other_3,
    Other_4,
    Other_5
}
