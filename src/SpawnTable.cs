/*
 * A weighted pool of bird definitions used to pick which birds spawn. The weights live in a
 * RollableDictionary, and from them the table derives an ID lookup, the list of behaviours its
 * birds can use, and rarity buckets that are drawn from without replacement. GetBirdsOfType
 * rebuilds the buckets and draws a daily selection by rarity, topping it up with commons.
 * GetRandomBirdRollable instead rolls by weight. Callers fill the table through PopulateList,
 * SetProbabilitiesFromFieldGuide or AddDefinition before drawing.
 */
using System.Collections.Generic;
using UnityEngine;
using AYellowpaper.SerializedCollections;
using System;

[CreateAssetMenu(fileName = "SpawnTable", menuName = "Scriptable Objects/Birds/SpawnTable")]
public class SpawnTable : ScriptableObject
{
    [HideInInspector]    
    public SerializedDictionary<BirdDefinition, int> Birds => birds.Options;
    [SerializeField]
    SerializedDictionary<string, BirdDefinition> referenceDic = new SerializedDictionary<string, BirdDefinition>();
    [SerializeField]
    public RollableDictionary<BirdDefinition> birds = new RollableDictionary<BirdDefinition>();

    [SerializeField]
    SerializedDictionary<BirdRarity, List<BirdDefinition>> birdsByRarity;

    [SerializeField]
    List<BirdBehaviorType> possibleBehaviours = new List<BirdBehaviorType>();

    /// <summary>
    /// Counts the rarity buckets that still hold birds, so the number drops as buckets empty.
    /// </summary>
    public int AvailableBirds => birdsByRarity.Count;

    bool initialized;

    public void Initialize()
    {
        UpdateReferenceDic();
        initialized = true;
    }

    public bool IsInitialized() { return initialized; }


    private void OnValidate()
    {
        if (Birds.Count != referenceDic.Count)
        {
            UpdateReferenceDic();
        }
    }

    void UpdateReferenceDic()
    {
        referenceDic.Clear();
        foreach(var item in Birds)
        {
            referenceDic.TryAdd(item.Key.itemID, item.Key);
        }
    }

    /// <summary>
    /// Existing entries keep their weights because TryAdd skips keys already present. The ID
    /// lookup, behaviour list and rarity buckets are then rebuilt to include the new birds.
    /// </summary>
    public void PopulateList(SerializedDictionary<BirdDefinition, int> birdCollection)
    {
        foreach (var bird in birdCollection)
        {
            birds.Options.TryAdd(bird.Key, bird.Value);
        }
        UpdateReferenceDic();
        PopulateBehavioursList();
        InitializeRarityList();
        initialized = true;
    }

    /// <summary>
    /// Adds each behaviour once, in the order it is first seen. Entries are never removed, so
    /// behaviours of birds dropped later stay listed.
    /// </summary>
    public void PopulateBehavioursList()
    {
        foreach (var bird in Birds)
        {
            foreach (var potentialBehavior in bird.Key.possibleBehaviors)
            {
                if (!possibleBehaviours.Contains(potentialBehavior))
                {
                    possibleBehaviours.Add(potentialBehavior);
                }
            }
        }
    }

    /// <summary>
    /// Field guide weights overwrite matching entries and add any missing birds; birds absent from
    /// the guide keep their weights. Neither the ID lookup nor the rarity buckets are rebuilt here.
    /// </summary>
    public void SetProbabilitiesFromFieldGuide(FieldGuide fieldGuide)
    {
        foreach (var item in fieldGuide.BirdsInGuide.Options)
        {
            if (birds.Options.ContainsKey(item.Key))
            {
                birds.Options[item.Key] = item.Value;
                continue;
            }
            birds.Options.Add(item.Key, item.Value);
        }
    }
     
    public BirdDefinition GetRandomBirdRollable()
    {
        return birds.GetWeightedOption();
    }

    /// <summary>
    /// Rebuilding the buckets first undoes any earlier GetBirdByType draws. The result lists each
    /// rarity that has at least one bird with a non-zero weight.
    /// </summary>
    public List<BirdRarity> GetValidRarities()
    {
        InitializeRarityList();
        List<BirdRarity> rarities = new List<BirdRarity>();
        foreach (var rarity in birdsByRarity)
        {
            if (!rarities.Contains(rarity.Key))
            {
                rarities.Add(rarity.Key);
            }
        }
        return rarities;
    }

    /// <summary>
    /// Picks one bird at random from the bucket and removes it, so repeated calls never return the
    /// same bird until the buckets are rebuilt. Returns null when the rarity has no birds left.
    /// </summary>
    public BirdDefinition GetBirdByType(BirdRarity birdRarity)
    {
        if (!birdsByRarity.ContainsKey(birdRarity))
        {
            Debug.Log(string.Format($"[{GetType()}] The pool has no birds of rarity {birdRarity}"), this);
            return null;
        }
        var rarityPool = birdsByRarity[birdRarity];
        if (rarityPool.Count == 0)
        {
            Debug.Log(string.Format($"[{GetType()}] The pool exists but has birds left {birdRarity}"), this);
            return null;
        }
        var bird = rarityPool[UnityEngine.Random.Range(0, rarityPool.Count)];

        birdsByRarity[birdRarity].Remove(bird);

        if (birdsByRarity[birdRarity].Count == 0)
        {
            // Removing the empty bucket keeps AvailableBirds and GetValidRarities limited to
            // rarities that still hold birds.
            birdsByRarity.Remove(birdRarity);
        }
        return bird; 
    }

    //Initializes all rarities by their defitnition in a set for easy removal
    public void InitializeRarityList()
    {
        if(birdsByRarity == null)
        {
            birdsByRarity = new SerializedDictionary<BirdRarity, List<BirdDefinition>>();
        }
        else
        {
            birdsByRarity.Clear();
        }
        foreach (var item in Birds)
        {
            // Birds with zero weight get no bucket entry, so rarity draws skip them.
            if(item.Value != 0)
            {
                if (!birdsByRarity.ContainsKey(item.Key.rarity))
                {
                    birdsByRarity.Add(item.Key.rarity, new List<BirdDefinition>());
                }
                birdsByRarity[item.Key.rarity].Add(item.Key);
            }
        }
    }


    /// <summary>
    /// On a miss, the lookup is rebuilt once and the search retried, so birds added since the last
    /// rebuild are still found. Unknown IDs return null.
    /// </summary>
    public BirdDefinition GetDefinitionByID(string ID)
    {
        if (!referenceDic.ContainsKey(ID))
        {
            Initialize();
        }
        if (referenceDic.ContainsKey(ID))
        {
            return referenceDic[ID];
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// Returns a Dictionary of birds picked by rarity, with their weights
    /// </summary>
    public SerializedDictionary<BirdDefinition, int> GetBirdsOfType(SerializedDictionary<BirdRarity, int> dailyBirdsTarget, int totalDailyBirds = 4)
    {
        // Fresh buckets mean each call draws from the full pool. Because draws remove birds, no
        // bird appears twice in the result, which keeps newCollection.Add from throwing.
        InitializeRarityList();
        SerializedDictionary<BirdDefinition, int> newCollection = new SerializedDictionary<BirdDefinition, int>();

        //we are in need of this many birds of the rarity
        foreach(var birdPool in dailyBirdsTarget)
        {
            Debug.Log(string.Format($"[{GetType()}] Getting {birdPool.Value} {birdPool.Key} birds"), this);
            //for each bird needed
            for(int i=0;i<birdPool.Value;i++)
            {
                var bird = GetBirdByType(birdPool.Key);
                if(bird!= null)
                {
                    int percentage = 1;
                    if (Birds.ContainsKey(bird))
                    {
                        percentage = Birds[bird];
                    }
                    else
                    {
                        Debug.Log(string.Format($"[{GetType()}] The selected bird {bird.DisplayName} is not in the birds dictionary somehow"), this);
                    }

                    newCollection.Add(bird, percentage);
                }
            }
        }


        //If we didnt get the max count, fill it in with commons
        if(newCollection.Count < totalDailyBirds)
        {
            var itemsToGet = totalDailyBirds - newCollection.Count;

            for (int i = 0; i < itemsToGet; i++)
            {
                var bird = GetBirdByType(BirdRarity.common);
                if (bird != null)
                {
                    int percentage = 1;
                    if (Birds.ContainsKey(bird))
                    {
                        percentage = Birds[bird];
                    }
                    else
                    {
                        Debug.Log(string.Format($"[{GetType()}] The selected bird {bird.DisplayName} is not in the birds dictionary somehow"), this);
                    }

                    newCollection.Add(bird, percentage);
                }
            }

        }
        return newCollection;

    }

    public List<BirdBehaviorType> GetValidBehaviours()  
    {
        // The list is filled lazily on first use. The returned list is the table's own field, so
        // changes callers make to it change the table.
        if(possibleBehaviours.Count==0) {
            PopulateBehavioursList();
        }
        return possibleBehaviours;
    }

    /// <summary>
    /// Only birds not already in the table are added. With the default weight of 0, they stay out
    /// of the rarity buckets until given a weight. Initialize rebuilds the ID lookup.
    /// </summary>
    public void AddDefinition(BirdDefinition birdDefinition, int weightedProbability = 0)
    {
        if (!birds.Options.ContainsKey(birdDefinition))
        {
            birds.Options.Add(birdDefinition, weightedProbability);
            Initialize();
        }
    }

    public List<BirdDefinition> ToList()
    {
        List<BirdDefinition> list = new List<BirdDefinition>();
        foreach(var item in Birds)
        {
            list.Add(item.Key); 
        }
        return list;
    }

    public void ClearProbabilities(int probability =0)
    {
        birds.SetAllProbabilitiesTo(probability);
    }
}
