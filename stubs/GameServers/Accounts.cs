// Stand-in for the account store behind the game's login and save servers: accounts by name with their
// password hash (accounts.json in the data folder), an access token for each login, and each account's
// latest save (saves/ in the data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using com.selsario.services;

namespace GameServers
{
    /// <summary>
    /// Keeps accounts in memory and rewrites the whole accounts.json on each change, while access
    /// tokens live only in memory, so they last only as long as this object. Every public method
    /// locks the account list. A Reserve followed by Register with the same hash turns the
    /// reservation into the account and keeps its Id. Login refuses reserved names.
    /// </summary>
    public class Accounts
    {
        public class Account
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string PasswordHash { get; set; }
            // A name held for a registration to come.
            public bool Reserved { get; set; }
        }

        readonly string file;
        readonly string saves;
        readonly List<Account> accounts;
        readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();

        public Accounts(string dataFolder)
        {
            file = Path.Combine(dataFolder, "accounts.json");
            saves = Directory.CreateDirectory(Path.Combine(dataFolder, "saves")).FullName;
            accounts = File.Exists(file) ? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(file)) : new List<Account>();
        }

        Account Find(string name)
        {
            return accounts.FirstOrDefault(a => a.Name == name);
        }

        void Store()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(accounts));
        }

        string NewToken(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = account;
            return token;
        }

        // A name is free, or held by a reservation made with the same password.
        static bool Free(Account account, string passwordHash)
        {
            return account == null || (account.Reserved && account.PasswordHash == passwordHash);
        }

        public LoginServiceResult Reserve(string name, string passwordHash)
        {
            lock (accounts)
            {
                Account account = Find(name);
                if (!Free(account, passwordHash))
                    return LoginServiceResult.DublicateUserName;
                if (account == null)
                {
                    accounts.Add(new Account { Id = Guid.NewGuid().ToString("N"), Name = name, PasswordHash = passwordHash, Reserved = true });
                    Store();
                }
                return LoginServiceResult.Success;
            }
        }

        public LoginServiceResult Release(string name, string passwordHash)
        {
            lock (accounts)
            {
                Account account = Find(name);
                if (account == null || !account.Reserved || account.PasswordHash != passwordHash)
                    return LoginServiceResult.NotCorrectUserNameOrPassword;
                accounts.Remove(account);
                Store();
                return LoginServiceResult.Success;
            }
        }

        public LoginServiceResult Register(string name, string passwordHash, out string token)
        {
            token = null;
            lock (accounts)
            {
                Account account = Find(name);
                if (!Free(account, passwordHash))
                    return LoginServiceResult.DublicateUserName;
                if (account == null)
                {
                    account = new Account { Id = Guid.NewGuid().ToString("N"), Name = name, PasswordHash = passwordHash };
                    accounts.Add(account);
                }
                account.Reserved = false;
                Store();
                token = NewToken(account);
                return LoginServiceResult.Success;
            }
        }

        public LoginServiceResult Login(string name, string passwordHash, out string token)
        {
            token = null;
            lock (accounts)
            {
                Account account = Find(name);
                if (account == null || account.Reserved || account.PasswordHash != passwordHash)
                    return LoginServiceResult.NotCorrectUserNameOrPassword;
                token = NewToken(account);
                return LoginServiceResult.Success;
            }
        }

        /// <summary>Gives the account of the token a new name and password, when the last password matches.</summary>
        public LoginServiceResult Change(string token, string newName, string newPasswordHash, string lastPasswordHash)
        {
            lock (accounts)
            {
                // Only a token that Login or Register gave this object is accepted. SaveFile names
                // the save by account Id, so a rename keeps the save.
                if (token == null || !tokens.TryGetValue(token, out Account account) || account.PasswordHash != lastPasswordHash)
                    return LoginServiceResult.NotCorrectUserNameOrPassword;
                Account other = Find(newName);
                if (other != null && other != account)
                    return LoginServiceResult.DublicateUserName;
                account.Name = newName;
                account.PasswordHash = newPasswordHash;
                Store();
                return LoginServiceResult.Success;
            }
        }

        /// <summary>The file of the latest save of the token's account; null for a token no login gave.</summary>
        public string SaveFile(string token)
        {
            lock (accounts)
            {
                return token != null && tokens.TryGetValue(token, out Account account) ? Path.Combine(saves, account.Id) : null;
            }
        }
    }
}
