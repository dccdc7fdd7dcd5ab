/*
 * Holds one photo's data: item ids, score, bird list, file location, size, date and texture. One
 * constructor builds it from a DB_PhotoData record and To_DB_PhotoData writes it back; SetSaveData
 * clears main-bird fields first when there is no main bird score. Its texture loads on demand
 * through SaveManager. Its display getters return empty text, "???" or common rarity unless the
 * main bird score has a positive distance multiplier and a positive star value.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PhotoData
{ 
    public int ID_Database;

    // Main content score data 
    public GameplayBird MainBird;

    // Lens data
    public LensModifierData LensModifierData;
    public string ID_Lens;
    public string ID_Camera;
    public string ID_PhotoBG;
    public string ID_PhotoFiler;


    //Scoring
    public PhotoScore PhotoScore;

    public BirdBehaviorType MainBirdBehavior;


    public List<BirdDefinition> Birds = new List<BirdDefinition>();
    /// <summary>
    /// Null after the record constructor; filled on first request by IsTextureLoaded or
    /// GetPhotoTexture, or by an album row.
    /// </summary>
    public Texture2D PhotoTexture;
    /// <summary>
    /// Must be month/day/four-digit year with two-digit month and day for GetDisplayDate to parse
    /// it.
    /// </summary>
    public string Date_Taken;
    public string FilePath;
    public int PhotoWidth;
    public int PhotoHeight;
    public int displayOrder;


    public int Stars;

    public int BirdsNumber;

    /// <summary>
    /// GetMainBirdName shows "???" unless this is above zero.
    /// </summary>
    public float DistanceMultiplier;
    public string MainBirdID;
    /// <summary>
    /// Overwritten on every GetDisplayDate call.
    /// </summary>
    private DateTime DateTaken;

    public PhotoData()
    {

    }

    public PhotoData(Texture2D photo)
    {
        PhotoTexture = photo;
    }

    #region Save Methods

    // Convert DB_PhotoData to PhotoData
    public PhotoData(DB_PhotoData db)
    {
        // Birds, MainBird, LensModifierData and MainBirdBehavior are not in the record and keep
        // their defaults.
        ID_Database = db.ID_PhotoData;
        ID_Lens = db.FK_ID_Item_Lens;
        ID_Camera = db.FK_ID_Item_Camera;
        ID_PhotoBG = db.FK_ID_Item_PhotoBG;
        ID_PhotoFiler = db.FK_ID_Item_PhotoFilter;
        PhotoScore = new PhotoScore(db.Json_ScoreData);
        BirdsNumber = db.BirdsNumber;
        MainBirdID = db.FK_ID_MainBirdID;

        FilePath = db.Filepath;
        PhotoWidth = db.Width;
        PhotoHeight = db.Height;
        Date_Taken = db.Date_Taken;
        Stars = db.DisplayStars;
        displayOrder = db.DisplayIndex;
        // Leaving the texture null makes the first texture request read it from FilePath.
        PhotoTexture = null;
        DistanceMultiplier = db.DistanceMultiplier;
    }

    /// <summary>
    /// Needs a non-null PhotoScore: both the total and the rarity read it. The lens column gets
    /// GetLensData, so a lens modifier's DebugDisplayName is stored if one is set, else ID_Lens,
    /// else the fixed fallback text. BirdsNumber comes from PhotoScore.NumBirds rather than the
    /// field, and DistanceMultiplier comes from the main bird score, or 0 without one.
    /// </summary>
    public DB_PhotoData To_DB_PhotoData()
    {
        int totalScore = PhotoScore.GetFinalScore();
        int rarity = (int)GetMainBirdRarity();
        float distanceMultiplier = 0f;
        if (PhotoScore.MainBirdScore != null) distanceMultiplier = PhotoScore.MainBirdScore.DistanceMultiplier;
        return new DB_PhotoData()
        {
            FK_ID_Item_Lens = GetLensData(),
            FK_ID_Item_Camera = ID_Camera,
            FK_ID_Item_PhotoBG = ID_PhotoBG,
            FK_ID_Item_PhotoFilter = ID_PhotoFiler,
            Json_ScoreData = PhotoScore.AsJson(),
            DisplayScore = totalScore,
            DisplayStars = Stars,
            DisplayRarity = rarity,
            Filepath = FilePath,
            Date_Taken = Date_Taken,
            Width = PhotoWidth,
            Height = PhotoHeight,
            DisplayIndex = displayOrder,
            BirdsNumber = PhotoScore.NumBirds,
            FK_ID_MainBirdID = MainBirdID,
            DistanceMultiplier = distanceMultiplier
        };
    }

    /// <summary>
    /// With no main bird score, the main bird id becomes "" and stars 0, so the saved record names
    /// no main bird; a null PhotoScore leaves both fields as they are.
    /// </summary>
    public void SetSaveData()
    {
        if (PhotoScore == null)
        {
            return;
        }

        if (PhotoScore.MainBirdScore == null)
        {
            MainBirdID = "";
            Stars = 0;
        }
    }

    #endregion



    #region Class Functions

    /// <summary>
    /// Check if Photodata already has loaded a texture, if not it loads it.
    /// </summary>
    /// <returns> True if photo was already loaded</returns>
    public bool IsTextureLoaded(Action<Texture2D> onPhotoLoadedAction)
    {
        if (PhotoTexture != null)
        {
            return true;
        }

        // The callback runs only on this loading path and gets whatever LoadImage returned, null
        // included; the method still returns false.
        PhotoTexture = SaveManager.Instance.LoadImage(this);
        onPhotoLoadedAction(PhotoTexture);
        return false;
    }

    public Texture2D GetPhotoTexture()
    {
        if (PhotoTexture != null)
            return PhotoTexture;
        
        Debug.LogWarning($"[{this.GetType()}] Photo loaded late");
        PhotoTexture = SaveManager.Instance.LoadImage(this);
        if (PhotoTexture != null)
        {
            return PhotoTexture;
        }
        else
        {
            Debug.LogError($"[{this.GetType()}] Photo not found {this.FilePath}");
            // The placeholder is not stored, so the next call tries the load again.
            return UIDefaults.Instance.photoLoadingTexture;
        }
    }

    public bool HasThisBird(BirdDefinition birdDefinition, bool debug_birds = false)
    {
        if (debug_birds)
        {
            string bird_names = $"Birds in photo: ";
            foreach (var bird in Birds)
            {
                bird_names += $"[{bird.SpeciesName}] ";
            }
            Debug.Log($"[{this.GetType()}] {bird_names}");
        }
        // An empty list gives false at once; otherwise Contains uses BirdDefinition's equality.
        if (Birds.Count == 0)
            return false;

        return Birds.Contains(birdDefinition);
    }

    #endregion

    #region Front-End Functions

    /// <summary>
    /// A set LensModifierData wins over ID_Lens; with neither, the fixed fallback text is returned.
    /// </summary>
    public string GetLensData()
    {
        if (LensModifierData != null)
        {
            return LensModifierData.DebugDisplayName;
        } 
        else if (ID_Lens != null)
        {
            return ID_Lens;
        }
        else
        {
            return "Unkown Lens";
        }
    }

    public string GetMainBirdName()
    {
        // A null id gives "", while a set id with a multiplier of 0 or less gives "???" without
        // looking up the bird.
        if (MainBirdID != null)
        {
            if (DistanceMultiplier > 0)
                return BirdManager.Instance.GetBirdDefByID(MainBirdID).DisplayName;
            else
                return "???";
        }
        else return "";
    }

    public string GetMainBirdBehaviour()
    {
        if (PhotoScore == null)
        {
            return "";
        }

        if (PhotoScore.MainBirdScore != null)
        {
            // Same gate as MainBirdScores: a multiplier of 0 or less, or a star value of 0 or
            // less, hides the behaviour text.
            if (PhotoScore.MainBirdScore.DistanceMultiplier <= 0 || PhotoScore.GetMainBirdScore() <= 0)
            {
                return "";
            }
            return BirdseedLocalizedStrings.GetLocalizedStringForBehaviour(MainBirdBehavior);
        }
        else return "";
    }

    public bool MainBirdScores()
    {
        if (PhotoScore == null)
        {
            return false;
        }

        if (PhotoScore.MainBirdScore != null)
        {
            if (PhotoScore.MainBirdScore.DistanceMultiplier <= 0 || PhotoScore.GetMainBirdScore() <= 0)
            {
                return false;
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike MainBirdScores, this and GetMainBirdRarity do not check PhotoScore for null.
    /// </summary>
    public string GetMainBirdRarityAsString()
    {
        if (PhotoScore.MainBirdScore != null)
        {
            if (PhotoScore.MainBirdScore.DistanceMultiplier <= 0 || PhotoScore.GetMainBirdScore() <= 0)
            {
                return "";
            }
            return PhotoScore.MainBirdScore.Bird.rarity.ToString();
        }
        else return "";

    }

    /// <summary>
    /// Every case that fails the main-bird gate falls back to common, which To_DB_PhotoData saves
    /// as the rarity.
    /// </summary>
    public BirdRarity GetMainBirdRarity()
    {
        if (PhotoScore.MainBirdScore != null)
        {
            if (PhotoScore.MainBirdScore.DistanceMultiplier <= 0 || PhotoScore.GetMainBirdScore() <= 0)
            {
                return BirdRarity.common;
            }
            return PhotoScore.MainBirdScore.Bird.rarity;
        }
        else return BirdRarity.common;
    }

    /// <summary>
    /// Reads the Date_Taken string (month/day/year) into DateTaken; a photo without one shows the default date.
    /// </summary>
    public string GetDisplayDate()
    {
        // Invariant culture and an exact pattern mean "3/07/2024" fails; on failure the out
        // parameter leaves DateTaken at DateTime.MinValue, which is then formatted.
        DateTime.TryParseExact(Date_Taken, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTaken);
        return DateTaken.ToString(BirdseedDBDataProvider.displayDateFormat);
    }

    #endregion

    /// <summary>
    /// Groups a bird definition id with its behaviour, visible percentage and distance to the
    /// camera.
    /// </summary>
    public class BirdPhotoData
    {
        public string BirdDefinitionID;
        public BirdBehaviorType birdBehaviorType;
        public float visiblePercent;
        public float distanceToCamera;
    }
}
