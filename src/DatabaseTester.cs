/*
 * Finds the scene's BirdseedDBDataProvider in Awake, then in Start subscribes HandleDatabaseLoaded
 * to its OnDatabaseCreated event.
 */
using UnityEngine;

public class DatabaseTester : MonoBehaviour
{
    BirdseedDBDataProvider birdseedDBDataProvider;

    void Awake()
    {
        birdseedDBDataProvider = FindFirstObjectByType<BirdseedDBDataProvider>();
    }

    void Start()
    {
        birdseedDBDataProvider.OnDatabaseCreated.AddListener(HandleDatabaseLoaded);
    }

    private void HandleDatabaseLoaded()
    {
    }
}
