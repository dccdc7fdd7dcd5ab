/*
 * Asset describing one unlockable item: its ID, display text and sprite, prices, consumable
 * limits, classification and related milestone. Discover and Unlock route the item into a
 * PlayerInventory, and both are virtual so subclasses can change what unlocking does. ToDB_Item
 * and ToDB_InventoryEntry turn the asset into database rows keyed by itemID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;


/// <summary>
/// It's any item that can be unlocked on the game, ranging from reward items to actual flowers, provides a common interface we can use to track inventory progression
/// </summary>

[CreateAssetMenu(fileName = "Unlockable_",
menuName = "Scriptable Objects/Unlockables/Item")]
public class UnlockableItem : ScriptableObject
{
    /// <summary>
    /// Key for consumable counts, catalogue lookups and database rows, so it has to be unique
    /// across items.
    /// </summary>
    public string itemID;
    
    [Space]
    public string DisplayName;
    public Sprite SpriteVisual;
    [TextArea()]
    public string DefaultDescription;
    
    /// <summary>
    /// The default -1, like any value of 0 or less, makes HasHardCurrencyPrice report no price.
    /// </summary>
    public int HardCurrencyPrice = -1;
    public bool removeFromShopOncePurchased = true;
    
    
    public GameObject GameplayTarget;
    
    [Tooltip("Does unlocking this item causes a player event?")]
    public Milestone OnUnlockMilestone;
    //whether it's a non-bird item at show up at the store
    public bool isStoreItem = false;

    [Header("Shop stuff")] 
    public int SoftCurrencyPrice;


    /// <summary>
    /// Upper bound for the clamp in AddElementToInventory; amountOnStore is separate.
    /// </summary>
    [Header("Consumable stuffs")] public int maxAmmount = 1;
    public int amountOnStore = 3;
    
    public bool isConsumable = false;
    public bool isCosmetic = false;

    public UnlockableItemClass unlockableItemClass;
    
    [SerializeField] int itemLevel = 1;

    
    public virtual void Discover(PlayerInventory playerInventory)
    {
        playerInventory.SetElementVisible(this);
    }
    
    
    /// <summary>
    /// After adding the item, sets OnUnlockMilestone's progress straight to its ProgressNeeded
    /// under the Progression type, which fills it in a single step.
    /// </summary>
    public virtual void Unlock(PlayerInventory playerInventory)
    {
        playerInventory.AddElementToInventory(this);
        
        if(OnUnlockMilestone != null)
            MilestoneManager.Instance.SetProgressForMilestone(OnUnlockMilestone,OnUnlockMilestone.ProgressNeeded,(MilestoneType.Progression));
    }
    
  
    private void OnValidate()
    {
        SetID();
        
    }
    

    [ContextMenu("SetID")]
    public void SetID()
    {
    }

    public int GetMaxAmount()
    {
        return maxAmmount;
    }

    public string GetDisplayName()
    {
        return DisplayName;
    }

    public string GetDescription()
    {
        return DefaultDescription;
    }


    public bool HasSoftCurrencyPrice(out int price)
    {
        price = SoftCurrencyPrice;
        return price > 0;
    }

    public bool HasHardCurrencyPrice(out int price)
    {
        price = HardCurrencyPrice;
        return price > 0;
    }

    
    public List<UnlockableItemDescriptor> attributes = new List<UnlockableItemDescriptor>();
    public List<UnlockableItem> skins = new List<UnlockableItem>();

    /// <summary>
    /// itemLevel is serialized but private, and the class enum is stored as its int value.
    /// </summary>
    public DB_Item ToDB_Item()
    {
        return new DB_Item
        {
            ID_Item = itemID,
            IsConsumable = isConsumable,
            IsCosmetic =  isCosmetic,
            ItemLevel = itemLevel,
            ItemClass = (int)unlockableItemClass
        };
    }

    /// <summary>
    /// The inventory row carries only the item ID as its foreign key.
    /// </summary>
    public DB_ItemInventory ToDB_InventoryEntry()
    {
        return new DB_ItemInventory
        {
            FK_ID_Item = itemID,
        };
    }
}
