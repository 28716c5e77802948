/*
 * Stores a single JWT in the Tokens table of a SQLite database, replacing any earlier token.
 */
using System;
using SQLite4Unity3d;
using UnityEngine;

public class TokenDatabaseManager
{
    private static string dbPath;

    public static void StoreToken(string token)
    {
        if (string.IsNullOrEmpty(dbPath))
        {
            Debug.LogError("Failed to store token: databasePath must be specified");
            return;
        }

        try
        {
            // Opened read-write without the create flag, so the database file must already exist;
            // any error, including a missing Tokens table, is logged and swallowed.
            using (var connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite, false))
            {
                // Clearing the table first keeps at most one token row.
                connection.DeleteAll<Token>();
                Token tokenEntry = new Token
                {
                    Jwt = token
                };
                connection.Insert(tokenEntry);
                Debug.Log("Token stored successfully.");
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to store token: " + ex.Message);
        }
    }


    [Table("Tokens")]
    public class Token
    {
        public string Jwt
        {
            get => jwt;
            set => jwt = value;
        }

        private string jwt;
    }
}
