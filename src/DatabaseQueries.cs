/// <summary>
/// Parameterized SQL strings for DatabaseConnection.QueryAsync, with each ? filled in order from
/// the call's args. The table and column names are the row classes' names, so renaming a property
/// breaks the matching query at run time rather than at compile time.
/// </summary>
public static class DatabaseQueries
{
	public static readonly string GetUserByPlatformId = "SELECT * FROM DB_User WHERE PlatformID = ? LIMIT 1";

	public static readonly string GetDiscoveredBehavioursForBird = "SELECT * FROM DB_BirdToBehaviour WHERE FK_ID_Bird = ? AND Discovered = 1";

	/// <summary>
	/// Parameters are item class, then status. Selecting inv.* returns only inventory rows, and the
	/// join exists only to filter by the catalogue item's class.
	/// </summary>
	public static readonly string GetInventoryItemsByClassAndStatus = @"
		SELECT inv.* FROM DB_ItemInventory AS inv
		JOIN DB_Item AS item ON item.ID_Item = inv.FK_ID_Item
		WHERE item.ItemClass = ? AND inv.Item_Status = ?
	";

	/// <summary>
	/// The join adds no condition of its own, but it drops inventory rows whose item is missing
	/// from DB_Item.
	/// </summary>
	public static readonly string GetInventoryItemsByStatus = @"
		SELECT inv.* FROM DB_ItemInventory AS inv
		JOIN DB_Item AS item ON item.ID_Item = inv.FK_ID_Item
		WHERE inv.Item_Status = ?
	";

	/// <summary>
	/// Life-list rows with a null date count as undiscovered.
	/// </summary>
	public static readonly string GetAllDiscoveredBirds = "SELECT * FROM DB_Lifelist WHERE Date_Discovered IS NOT NULL";

	public static readonly string GetAllPhotosForBird = @"
        SELECT * FROM DB_PhotoData
        WHERE FK_ID_MainBirdID = ?
	";

	/// <summary>
	/// Date_Taken is compared as text, so "newest" depends on its string format.
	/// </summary>
	public static readonly string GetLatestPhoto = "SELECT * FROM DB_PhotoData ORDER BY Date_Taken DESC LIMIT 1";

	public static readonly string GetLatestPhotoOfBird = @"
		SELECT * FROM DB_PhotoData 
		WHERE FK_ID_MainBirdID = ?
		ORDER BY Date_Taken DESC LIMIT 1
	";

	/// <summary>
	/// Same SQL as GetLatestPhotoOfBird.
	/// </summary>
	public static readonly string GetMostRecentPhotoOfBird = @"
    	SELECT * FROM DB_PhotoData
        WHERE FK_ID_MainBirdID = ?
		ORDER BY Date_Taken DESC LIMIT 1
	";

	/// <summary>
	/// When scores tie, any one of the tied rows may be returned.
	/// </summary>
	public static readonly string GetHighestScorePhotoOfBird = @"
    	SELECT * FROM DB_PhotoData
        WHERE FK_ID_MainBirdID = ?
		ORDER BY DisplayScore DESC LIMIT 1
		";

	/// <summary>
	/// Parameters are bird ID, then behaviour ID.
	/// </summary>
	public static readonly string GetStatusOfBirdToBehaviour = @"
		SELECT * FROM DB_BirdToBehaviour
		WHERE FK_ID_Bird = ? AND FK_ID_Behaviour = ?
	";

	public static readonly string GetBehaviourEntryByName = @"
		SELECT * FROM DB_Behaviour
		WHERE DisplayName = ? 
		LIMIT 1
	";

	/// <summary>
	/// Returns a single unnamed count column, not table rows.
	/// </summary>
	public static readonly string CountDiscoveredBehaviours = "SELECT COUNT(*) FROM DB_BirdToBehaviour WHERE FK_ID_Bird = ? AND Discovered = 1";

	/// <summary>
	/// The unqualified Item_Status resolves to the inventory table. The status-1 filter sits in the
	/// join, so only owned items with status 1 count, and the catalogue row of the highest-level
	/// one is returned.
	/// </summary>
	public static readonly string GetHighestInventoryLevel = @"
		SELECT item.* FROM DB_Item AS item
		JOIN DB_ItemInventory AS inv ON item.ID_Item = inv.FK_ID_Item AND Item_Status = 1
		ORDER BY ItemLevel DESC LIMIT 1
		";

	public static readonly string GetMilestonesByType = @"
		SELECT * FROM DB_Milestone
		WHERE MilestoneType = ?
	";

	public static readonly string GetPhotoDatabyFilepath = @"
		SELECT * FROM DB_PhotoData
		WHERE Filepath = ?
	";

	/// <summary>
	/// With no ORDER BY, the returned row is whichever one SQLite reads first.
	/// </summary>
	public static readonly string GetBirdPoolCreationDate = @"
		SELECT * from DB_BirdPool
		LIMIT 1
	";
}
