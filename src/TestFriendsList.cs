/*
 * Asset, created from the Testing menu, that holds a list of friend display entries for testing.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Dummy Friend Data", menuName = "Testing/Friend List", order = 1)]
public class TestFriendsList : ScriptableObject
{
    public List<FriendDisplayData> friendDisplayDatas = new List<FriendDisplayData>();
}
