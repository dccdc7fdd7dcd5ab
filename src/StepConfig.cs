/*
 * Asset holding an entry condition and two condition lists. SerializeReference lets Unity store
 * subclass instances and interface implementations in these fields.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Step Config", menuName = "Scriptable Objects/StepConfig_", order = 1)]
public class StepConfig : ScriptableObject
{
    [SerializeReference]
    public SerializableCondition entryCondition;

    [SerializeReference] public List<SerializableCondition> conditions = new List<SerializableCondition>();
    [SerializeReference] public List<ICondition> iconditions = new List<ICondition>();
    
    
    
}
