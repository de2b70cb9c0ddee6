// Stand-in for the sign-in server's account database: the users, their salted SHA-256 password
// hashes and the tokens issued to them, kept in users.json in the server's data folder. Every
// change is written at once, so a restarted server with the same data folder knows the same users.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace LabServer
{
    public class UserStore
    {
        public class User
        {
            public string name, email, salt, passwordHash;
            public List<string> tokens = new List<string>();
        }

        public class StoreFile
        {
            public string createdAt;
            public List<User> users = new List<User>();
        }

        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        private readonly string _path;
        private readonly StoreFile _data;

        public UserStore(string folder)
        {
            Directory.CreateDirectory(folder);
            _path = Path.Combine(folder, "users.json");
            _data = File.Exists(_path) ? JsonSerializer.Deserialize<StoreFile>(File.ReadAllText(_path), Options) : new StoreFile();
            _data.createdAt ??= DateTime.UtcNow.ToString(DateFormat);
            Save();
        }

        /// <summary>The time the store was first made; it stays the same across restarts.</summary>
        public string CreatedAt => _data.createdAt;

        public int UserCount => _data.users.Count;

        /// <summary>Adds a user and returns a new token; null when the e-mail is already taken.</summary>
        public string Register(string name, string email, string password)
        {
            email = Normalize(email);
            if (Find(email) != null) return null;
            var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
            var user = new User
            {
                name = (name ?? "").Trim(),
                email = email,
                salt = salt,
                passwordHash = Hash(password, salt),
            };
            _data.users.Add(user);
            return Issue(user);
        }

        /// <summary>Checks the password against the stored hash: a new token on a match, else null.</summary>
        public string Login(string email, string password)
        {
            var user = Find(Normalize(email));
            if (user == null || user.passwordHash != Hash(password, user.salt))
                return null;
            return Issue(user);
        }

        public bool IsKnownToken(string token) => !string.IsNullOrEmpty(token) && _data.users.Any(u => u.tokens.Contains(token));

        public bool IsUser(string email) => Find(Normalize(email)) != null;

        private static string Normalize(string email) => (email ?? "").Trim().ToLowerInvariant();

        private User Find(string email) => _data.users.FirstOrDefault(u => u.email == email);

        private static string Hash(string password, string salt) =>
            Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(salt + password)));

        private string Issue(User user)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
            user.tokens.Add(token);
            Save();
            return token;
        }

        private void Save()
        {
            File.WriteAllText(_path, JsonSerializer.Serialize(_data, Options));
        }
    }
}
