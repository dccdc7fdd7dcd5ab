/*
 * Serializable player profile: start date, life list count, newest discovered birds, equipment,
 * notable photos and total play time.
 */
using System.Collections.Generic;

[System.Serializable]
public class UserProfileData
{
    public System.DateTime startDate;
    public int lifeList;
    public List<BirdDefinition> newestDiscovered = new ();
    public int equipmentLevel;
    public List<UnlockableItem> equipment = new ();

    public PhotoData highestScore;
    public PhotoData latestTaken;
    public PhotoData ratestTaken;
    public System.TimeSpan playTime;
}
