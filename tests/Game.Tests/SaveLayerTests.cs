/*
 * Checks the save layer in a throwaway folder: a DB_User row inserted through DatabaseConnection
 * must be readable both by its ID and by a parameterised query.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveLayerTests
{
    [Fact]
    public void DatabaseConnectionSeedsFromTheBundledFileAndStoresRows()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Set before the connection is built, since the assert below expects Game.db to appear
        // inside this folder.
        Application.persistentDataPath = dir;

        var db = new DatabaseConnection("Game.db");
        Assert.True(File.Exists(Path.Combine(dir, "Game.db")));
        db.CreateTableAsync<DB_User>().Wait();
        var user = new DB_User { PlatformID = "p-1", DisplayName = "Robin" };
        Assert.Equal(1, db.InsertNewAsync(user).Result);

        var found = db.GetByIdAsync<DB_User>(user.ID_User).Result;
        Assert.Equal("Robin", found.DisplayName);
        Assert.Single(db.QueryAsync<DB_User>("SELECT * FROM DB_User WHERE PlatformID = ?", "p-1").Result);
    }
}
