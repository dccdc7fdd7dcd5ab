/*
 * Wraps one SQLite4Unity3d connection to a database file in persistent storage, and seeds that
 * file from StreamingAssets the first time. Each async method runs the matching synchronous call
 * through Task.Run and awaits it, so every method shares the single connection. After Close the
 * field is null, so Close must be the last call.
 */
using SQLite4Unity3d;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class DatabaseConnection
{
	private SQLiteConnection _connection;

	public DatabaseConnection(string DatabaseName, bool verbose = false)
	{
		string filepath = Path.Combine(Application.persistentDataPath, DatabaseName);

		// Copies only when the file is missing, so an existing save is never overwritten by the
		// bundled file.
		if (!File.Exists(filepath))
		{
			File.Copy(Application.dataPath + "/StreamingAssets/" + DatabaseName, filepath);
		}

		// ReadWrite plus Create opens the file or creates it. The final false stores DateTime
		// values as text rather than ticks.
		_connection = new SQLiteConnection(filepath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
	}

	public void LogSQL(string sql)
	{
		// The check is case-sensitive: statements containing "Rollback" are logged as errors, and
		// all others as normal logs.
		if (sql.Contains("Rollback"))
		{
			Debug.LogError($"[{GetType()}] {sql}");
		}
		else
		{
			Debug.Log($"[{GetType()}] {sql}");
		}
	}

	// --- Table Creation ---

	public async Task CreateTableAsync<T>()
	{
		await Task.Run(() => _connection.CreateTable<T>());
	}

	// --- CRUD Operations ---

	public async Task<int> InsertNewAsync<T>(T data)
	{
		// Holds the result of Insert. In sqlite-net that is the number of rows added, and an
		// auto-increment key is written back onto data.
		int newID = -1;
		await Task.Run(() =>
		{
			newID = _connection.Insert(data);
		});
		return newID;
	}

	public async Task InsertAsync<T>(T data)
	{
		// InsertOrReplace overwrites any row with the same primary key, so this works as an
		// upsert.
		await Task.Run(() => _connection.InsertOrReplace(data));
	}

	public async Task InsertAllAsync<T>(IEnumerable<T> data)
	{
		await Task.Run(() => _connection.InsertAll(data));
	}

	public async Task<List<T>> GetAllAsync<T>() where T : new()
	{
		// Loads the whole table into memory.
		return await Task.Run(() => _connection.Table<T>().ToList());
	}

	public async Task<T> GetByIdAsync<T>(object id) where T : new()
	{
		// Find returns the default value, null for these classes, when no row has that primary
		// key.
		return await Task.Run(() => _connection.Find<T>(id));
	}

	public async Task<List<T>> QueryAsync<T>(string query, params object[] args) where T : new()
	{
		// Binds args in order to the ? placeholders, such as those in the DatabaseQueries strings.
		return await Task.Run(() => _connection.Query<T>(query, args));
	}

	public async Task<int> UpdateAsync<T>(T obj)
	{
		// Matches the row by primary key and returns the number of rows changed, so 0 means no
		// such row.
		return await Task.Run(() => _connection.Update(obj));
	}

	public async Task<int> DeleteAsync<T>(T obj)
	{
		// Deletes by primary key and returns the number of rows removed.
		return await Task.Run(() => _connection.Delete(obj));
	}

	public async Task DropTableAsync<T>()
	{
		await Task.Run(() => _connection.DropTable<T>());
	}

	public async Task DeleteAllAsync<T>() where T : new()
	{
		await Task.Run(() => _connection.DeleteAll<T>());
	}

	public async Task EnableForeignKeysAsync()
	{
		// SQLite applies this setting per connection, so it has to run again whenever the
		// connection is reopened.
		await Task.Run(() => _connection.Execute("PRAGMA foreign_keys = ON;"));
	}

	public async Task<T> FindByIdAsync<T>(object id) where T : new()
	{
		// Makes the same call as GetByIdAsync.
		return await Task.Run(() => _connection.Find<T>(id));
	}

	public void Close()
	{
		// The null guard makes a second Close do nothing.
		if (_connection != null)
		{
			_connection.Close();
			_connection.Dispose();
			_connection = null;
			Debug.Log($"[DB] Connection closed.");
		}
	}
}
