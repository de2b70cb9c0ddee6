// Stand-in for the sign-in server's account database: the users, their password hashes and the
// tokens issued to them, kept in one JSON file (users.json) in the server's data folder. Every
// change is written to the file at once, so a restarted server with the same data folder knows
// the same users.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LabServer
{
    public class StoredUser
    {
        [JsonPropertyName("name")] public string Name { get; set; }
        [JsonPropertyName("email")] public string Email { get; set; }
        [JsonPropertyName("salt")] public string Salt { get; set; }
        [JsonPropertyName("passwordHash")] public string PasswordHash { get; set; }
        [JsonPropertyName("registeredAt")] public string RegisteredAt { get; set; }
        [JsonPropertyName("tokens")] public List<string> Tokens { get; set; } = new List<string>();
        [JsonPropertyName("passwordResetRequests")] public List<string> PasswordResetRequests { get; set; } = new List<string>();
    }

    public class StoreFile
    {
        [JsonPropertyName("createdAt")] public string CreatedAt { get; set; }
        [JsonPropertyName("users")] public List<StoredUser> Users { get; set; } = new List<StoredUser>();
    }

    public class UserStore
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private const int HashIterations = 100000;
        private const int HashBytes = 32;
        private const int SaltBytes = 16;

        private static readonly JsonSerializerOptions FileOptions = new JsonSerializerOptions { WriteIndented = true };

        private readonly object _lock = new object();
        private readonly string _path;
        private readonly StoreFile _data;

        public string FilePath => _path;

        /// <summary>The time the store was first made; it stays the same across restarts.</summary>
        public string CreatedAt => _data.CreatedAt;

        public int UserCount
        {
            get { lock (_lock) { return _data.Users.Count; } }
        }

        public UserStore(string folder)
        {
            Directory.CreateDirectory(folder);
            _path = Path.Combine(folder, "users.json");

            if (File.Exists(_path))
            {
                _data = JsonSerializer.Deserialize<StoreFile>(File.ReadAllText(_path)) ?? new StoreFile();
            }
            else
            {
                _data = new StoreFile();
            }

            if (string.IsNullOrEmpty(_data.CreatedAt))
            {
                _data.CreatedAt = DateTime.UtcNow.ToString(DateFormat);
            }

            Save();
        }

        public static string NormalizeEmail(string email)
        {
            return (email ?? "").Trim().ToLowerInvariant();
        }

        /// <summary>Adds a user; false when the e-mail is already taken.</summary>
        public bool TryRegister(string name, string email, string password, out string token)
        {
            token = null;
            var normalized = NormalizeEmail(email);

            lock (_lock)
            {
                if (FindUnlocked(normalized) != null)
                {
                    return false;
                }

                var salt = RandomNumberGenerator.GetBytes(SaltBytes);
                var user = new StoredUser
                {
                    Name = name ?? "",
                    Email = normalized,
                    Salt = Convert.ToBase64String(salt),
                    PasswordHash = Convert.ToBase64String(HashPassword(password, salt)),
                    RegisteredAt = DateTime.UtcNow.ToString(DateFormat)
                };

                token = NewToken();
                user.Tokens.Add(token);
                _data.Users.Add(user);
                Save();
                return true;
            }
        }

        /// <summary>Checks the password against the stored hash; on a match issues a new token.</summary>
        public bool TryLogin(string email, string password, out string token)
        {
            token = null;
            var normalized = NormalizeEmail(email);

            lock (_lock)
            {
                var user = FindUnlocked(normalized);
                if (user == null)
                {
                    return false;
                }

                var expected = Convert.FromBase64String(user.PasswordHash);
                var actual = HashPassword(password, Convert.FromBase64String(user.Salt));
                if (!CryptographicOperations.FixedTimeEquals(expected, actual))
                {
                    return false;
                }

                token = NewToken();
                user.Tokens.Add(token);
                Save();
                return true;
            }
        }

        public bool IsKnownToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            lock (_lock)
            {
                return _data.Users.Any(user => user.Tokens.Contains(token));
            }
        }

        /// <summary>Records a password-reset request; false when no user has that e-mail.</summary>
        public bool TryRequestPasswordReset(string email)
        {
            var normalized = NormalizeEmail(email);

            lock (_lock)
            {
                var user = FindUnlocked(normalized);
                if (user == null)
                {
                    return false;
                }

                user.PasswordResetRequests.Add(DateTime.UtcNow.ToString(DateFormat));
                Save();
                return true;
            }
        }

        private StoredUser FindUnlocked(string normalizedEmail)
        {
            return _data.Users.FirstOrDefault(user => user.Email == normalizedEmail);
        }

        private static byte[] HashPassword(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, HashIterations, HashAlgorithmName.SHA256, HashBytes);
        }

        private static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
        }

        private void Save()
        {
            var temporary = _path + ".tmp";
            File.WriteAllText(temporary, JsonSerializer.Serialize(_data, FileOptions));
            File.Move(temporary, _path, true);
        }
    }
}
