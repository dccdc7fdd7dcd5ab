using UnityEngine;

/// <summary>
/// Contains all information about a bird.
/// </summary>
public class BirdDefinitionData : ScriptableObject
{
    /// <summary>
    /// Name shown to players for this bird type.
    /// </summary>
    public string DisplayName;
}
