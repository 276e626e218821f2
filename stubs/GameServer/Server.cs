// Stand-in for the game's backend: an HttpListener on 127.0.0.1 that answers the API paths of
// Constants.UrlEndpoints from memory (users, devices, tokens, saves, hard currency, mailbox), optionally
// keeping its records in a file so that a later start goes on with them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server
    {
        // Server version, sent in the settings and with every user reply.
        public const int Version = 1;

        // Error codes of Constants.errors that this server answers with.
        const int ErrorOAuthToken = (int)Constants.errors.ERROR_OAUTH_TOKEN_CLIENT_ERROR;
        const int ErrorMailItemNotFound = (int)Constants.errors.ERROR_MAILITEM_NOT_FOUND;
        const int ErrorSocialAccountExists = (int)Constants.errors.ERROR_SOCIAL_ACCOUNT_EXISTS;
        const int ErrorAccountTypeNotSpecified = (int)Constants.errors.ERROR_ACCOUNT_TYPE_NOT_SPECIFIED;
        const int ErrorAccountNotFoundToClaim = (int)Constants.errors.ERROR_ACCOUNT_NOT_FOUND_TO_CLAIM;
        const int ErrorBankTransNotFound = (int)Constants.errors.ERROR_BANK_TRANS_NOT_FOUND;
        const int ErrorParamsIncorrect = (int)Constants.errors.ERROR_PARAMS_INCORRECT;
        const int ErrorFacebookLoginFailed = (int)Constants.errors.ERROR_FACEBOOK_LOGIN_FAILED;
        const int ErrorBankTransConfirmFailed = (int)Constants.errors.ERROR_BANK_TRANS_CONFIRM_FAILED;
        const int FacebookAccountType = (int)Constants.AccountTypes.FACEBOOK;

        class Account
        {
            public int Type;
            public string Id;
            public string Username;
        }

        class Mail
        {
            public JObject Item;
            public bool Read;
        }

        class UserRecord
        {
            public string Id;
            public uint CreatedOn;
            public uint UpdatedOn;
            public string Username;
            public string Email;
            public string NewsletterEmail;
            public List<Account> Accounts = new List<Account>();
            public JObject UserGame;
            public JToken Bucket;
            public int Hc;
            public bool HcUsed;
            public List<Mail> Mailbox = new List<Mail>();
        }

        // What the backend keeps: users with their accounts, saves, balances and mail, and the devices they logged in on.
        class Records
        {
            public List<UserRecord> Users = new List<UserRecord>();
            public Dictionary<string, List<KeyValuePair<UserRecord, Account>>> Devices = new Dictionary<string, List<KeyValuePair<UserRecord, Account>>>();
            public uint NextTransaction = 1;
            public int NextMail = 1;
        }

        static readonly JsonSerializerSettings RecordsFormat = new JsonSerializerSettings { PreserveReferencesHandling = PreserveReferencesHandling.Objects };

        readonly object _lock = new object();
        Records _records = new Records();
        readonly Dictionary<string, UserRecord> _tokens = new Dictionary<string, UserRecord>();
        readonly List<JObject> _logs = new List<JObject>();
        HttpListener _listener;
        Thread _thread;
        string _baseUrl;
        string _recordsFile;

        public string BaseUrl { get { return _baseUrl; } }

        // Error logs the client posted, in order.
        public List<JObject> Logs { get { lock (_lock) { return _logs.ToList(); } } }

        // The operator's (server command): values put over the settings reply (e.g. "maintenance", "min_version_ios").
        public readonly JObject SettingsOverrides = new JObject();

        // The operator's: while set, every request is answered 503, as when the backend is down behind its gateway.
        public volatile bool Offline;

        // The operator's: data files the DLC manifest lists, by name (e.g. "English"), as JSON.
        public readonly Dictionary<string, string> DlcFiles = new Dictionary<string, string>();

        /// <summary>Starts listening; with a records file, goes on with the records kept there and keeps each change in it.</summary>
        public string Start(string recordsFile = null)
        {
            _recordsFile = recordsFile;
            if (recordsFile != null && File.Exists(recordsFile))
            {
                _records = JsonConvert.DeserializeObject<Records>(File.ReadAllText(recordsFile), RecordsFormat);
            }
            for (int attempt = 0; _listener == null; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    listener.Start();
                    _listener = listener;
                    _baseUrl = "http://127.0.0.1:" + port + "/";
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (attempt >= 4)
                    {
                        throw;
                    }
                }
            }
            _thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
            return _baseUrl;
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Close();
            _thread.Join();
            _listener = null;
        }

        // Puts a mail item in the mailbox of the user owning accountId (a user id or any account id
        // the client logged in with), or of every known user when accountId is null. Returns its id.
        public int AddMail(string accountId, string message, string data, int mailType, int amount)
        {
            lock (_lock)
            {
                int id = _records.NextMail++;
                foreach (var user in _records.Users.Where(u => accountId == null || u.Id == accountId || u.Accounts.Any(a => a.Id == accountId)))
                {
                    var item = new JObject
                    {
                        ["id"] = id,
                        ["created_on"] = Now(),
                        ["sender"] = "admin",
                        ["data"] = new JObject { ["message"] = message, ["data"] = data, ["mailType"] = mailType, ["amount"] = amount }
                    };
                    user.Mailbox.Add(new Mail { Item = item });
                }
                SaveRecords();
                return id;
            }
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;     // listener closed
                }
                if (Offline)
                {
                    TryReply(context, 503, Errors());
                    continue;
                }
                try
                {
                    lock (_lock)
                    {
                        Handle(context);
                        if (context.Request.HttpMethod == "POST")
                        {
                            SaveRecords();
                        }
                    }
                }
                catch (Exception ex)
                {
                    TryReply(context, 500, new JObject { ["errors"] = new JArray(0), ["message"] = ex.Message });
                }
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            // The client joins a base URL ending in '/' with endpoints starting with '/'.
            string path = request.Url.AbsolutePath;
            while (path.Contains("//"))
            {
                path = path.Replace("//", "/");
            }
            path = path.TrimEnd('/');
            bool get = request.HttpMethod == "GET";
            bool post = request.HttpMethod == "POST";

            if (path.StartsWith("/dlc/"))
            {
                // The DLC manifest lists only the files served, so the client otherwise keeps the data it ships with.
                string file = Path.GetFileNameWithoutExtension(path);
                if (path.EndsWith("/_manifest.json"))
                {
                    var items = new JArray(DlcFiles.Select(f => new JObject { ["file"] = f.Key, ["type"] = "json", ["md5"] = Md5(f.Value) }));
                    ReplyText(context, 200, DlcFile(new JObject { ["Items"] = items }.ToString(Formatting.None)));
                }
                else if (DlcFiles.ContainsKey(file))
                {
                    ReplyText(context, 200, DlcFile(DlcFiles[file]));
                }
                else
                {
                    Reply(context, 404, new JObject { ["errors"] = new JArray(0) });
                }
                return;
            }
            int api = path.IndexOf("/api/", StringComparison.Ordinal);
            string endpoint = api < 0 ? path : path.Substring(api + 5);

            JObject body = null;
            if (post)
            {
                try
                {
                    string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    body = JObject.Parse(text);
                }
                catch (JsonException)
                {
                    Reply(context, 400, Errors(ErrorParamsIncorrect));
                    return;
                }
            }

            if (get && path.Length == 0)
            {
                // The client probes the bare server URL to see whether it is reachable.
                Reply(context, 200, Errors());
            }
            else if (get && endpoint == "settings")
            {
                Reply(context, 200, Settings());
            }
            else if (post && endpoint == "loginNative")
            {
                Reply(context, 200, Login(request.Headers["device-id"], body));
            }
            else if (get && endpoint == "user/findByDeviceId")
            {
                Reply(context, 200, FindByDevice(request.Headers["device-id"]));
            }
            else if (post && endpoint == "log")
            {
                _logs.Add(body);
                Reply(context, 200, Errors());
            }
            else if ((get || post) && IsProtected(endpoint, get))
            {
                UserRecord user;
                if (!Authorise(request, out user))
                {
                    Reply(context, 401, Errors(ErrorOAuthToken));
                    return;
                }
                Reply(context, 200, Protected(endpoint, request, user, body));
            }
            else
            {
                Reply(context, 404, Errors(0));
            }
        }

        /// <summary>Writes the records to the records file, if any, whole or not at all (a run may be killed at any time).</summary>
        void SaveRecords()
        {
            if (_recordsFile == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_recordsFile));
            File.WriteAllText(_recordsFile + ".new", JsonConvert.SerializeObject(_records, RecordsFormat));
            File.Move(_recordsFile + ".new", _recordsFile, true);
        }

        static bool IsProtected(string endpoint, bool get)
        {
            switch (endpoint)
            {
                case "user":
                    return true;
                case "mailbox":
                case "session":
                    return get;
                case "account/add":
                case "hc/spend":
                case "hc/earn":
                case "hc/initialise":
                case "subscribe":
                case "bank/confirmTransaction":
                case "bank/closeTransaction":
                    return !get;
                default:
                    return false;
            }
        }

        JObject Protected(string endpoint, HttpListenerRequest request, UserRecord user, JObject body)
        {
            switch (endpoint)
            {
                case "user":
                    return body == null ? FullUser(user, Errors()) : SaveUser(user, body);
                case "mailbox":
                    return new JObject
                    {
                        ["mailItems"] = new JArray(user.Mailbox.Where(m => !m.Read).Select(m => m.Item)),
                        ["errors"] = new JArray()
                    };
                case "session":
                    return new JObject { ["time"] = Now(), ["version"] = Version, ["errors"] = new JArray() };
                case "account/add":
                    return AddAccount(user, body);
                case "hc/spend":
                    return ChangeHc(user, (int?)body["cost"], true);
                case "hc/earn":
                    return ChangeHc(user, (int?)body["amount"], false);
                case "hc/initialise":
                    return InitialiseHc(user, (int?)body["start_balance"]);
                case "subscribe":
                    string email = (string)body["email"] ?? "";
                    int at = email.IndexOf('@');
                    bool valid = at > 0 && at < email.Length - 1;
                    if (valid)
                    {
                        user.NewsletterEmail = email;
                    }
                    return new JObject
                    {
                        ["success"] = valid,
                        ["message"] = valid ? "Subscribed " + email : "Invalid email address",
                        ["errors"] = new JArray()
                    };
                case "bank/confirmTransaction":
                    // No purchase is ever confirmed.
                    var refused = Errors(ErrorBankTransConfirmFailed);
                    refused["transactionId"] = body["transactionId"];
                    refused["sku"] = body["sku"];
                    return refused;
                default:    // bank/closeTransaction: nothing was confirmed, so nothing to close
                    return Errors(ErrorBankTransNotFound);
            }
        }

        JObject Settings()
        {
            var dlcVersions = new JArray(new JObject { ["maxBuild"] = 0, ["dlcVersion"] = "1" });
            uint now = Now();
            var settings = new JObject
            {
                ["id"] = 1,
                ["name"] = "game",
                ["version"] = Version,
                ["maintenance"] = false,
                ["errors"] = new JArray(),
                ["time"] = now,
                ["updated_on"] = now,
                ["update_desc"] = "",
                ["dlc_url"] = _baseUrl + "dlc/",
                ["store_url_amazon"] = "",
                ["store_url_android"] = "",
                ["store_url_ios"] = "",
                ["store_url_web"] = "",
                // The default build numbers of GlobalSettings (Android 22, iOS 23): their analytics are sent.
                ["max_analytics_version_amazon"] = 22,
                ["max_analytics_version_android"] = 22,
                ["max_analytics_version_ios"] = 23,
                ["min_version_amazon"] = 1,
                ["min_version_android"] = 1,
                ["min_version_ios"] = 1,
                ["recommended_version_amazon"] = 22,
                ["recommended_version_android"] = 22,
                ["recommended_version_ios"] = 23,
                ["settings"] = new JObject
                {
                    ["dlcVersionsiOS"] = dlcVersions,
                    ["dlcVersionsAndroid"] = dlcVersions.DeepClone(),
                    ["dlcVersionsAmazon"] = dlcVersions.DeepClone(),
                    ["platformSettings"] = new JObject()
                }
            };
            settings.Merge(SettingsOverrides);
            return settings;
        }

        JObject Login(string deviceId, JObject body)
        {
            string accountId = (string)body["userId"];
            int type = (int?)body["socialType"] ?? 0;
            if (string.IsNullOrEmpty(deviceId) || string.IsNullOrEmpty(accountId))
            {
                return Errors(ErrorParamsIncorrect);
            }
            if (type == 0)
            {
                return Errors(ErrorAccountTypeNotSpecified);
            }
            if (type == FacebookAccountType && string.IsNullOrEmpty((string)body["access_token"]))
            {
                return Errors(ErrorFacebookLoginFailed);
            }
            Account account = null;
            var user = _records.Users.FirstOrDefault(u => (account = u.Accounts.FirstOrDefault(a => a.Type == type && a.Id == accountId)) != null);
            if (user == null)
            {
                uint now = Now();
                user = new UserRecord { Id = (_records.Users.Count + 1).ToString(), CreatedOn = now, UpdatedOn = now };
                user.UserGame = new JObject
                {
                    ["id"] = _records.Users.Count + 1,
                    ["created_on"] = now,
                    ["updated_on"] = now,
                    ["maintenance"] = false,
                    ["reset"] = false,
                    ["sponsor_parent_id"] = null,
                    ["gdpr_acceptance"] = false,
                    ["public"] = null
                };
                account = new Account { Type = type, Id = accountId };
                user.Accounts.Add(account);
                _records.Users.Add(user);
            }
            List<KeyValuePair<UserRecord, Account>> onDevice;
            if (!_records.Devices.TryGetValue(deviceId, out onDevice))
            {
                _records.Devices[deviceId] = onDevice = new List<KeyValuePair<UserRecord, Account>>();
            }
            if (!onDevice.Any(p => p.Key == user))
            {
                onDevice.Add(new KeyValuePair<UserRecord, Account>(user, account));
            }
            string token = Guid.NewGuid().ToString("N");
            _tokens[token] = user;
            var reply = Errors();
            reply["userAccount"] = AccountJson(user, account);
            reply["access_token"] = token;
            return reply;
        }

        JObject FindByDevice(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return Errors(ErrorParamsIncorrect);
            }
            List<KeyValuePair<UserRecord, Account>> onDevice;
            _records.Devices.TryGetValue(deviceId, out onDevice);
            var users = new JArray();
            foreach (var pair in onDevice ?? new List<KeyValuePair<UserRecord, Account>>())
            {
                users.Add(new JObject
                {
                    ["userAccount"] = AccountJson(pair.Key, pair.Value),
                    ["user"] = UserJson(pair.Key),
                    ["userGame"] = pair.Key.UserGame.DeepClone()
                });
            }
            var reply = Errors();
            reply["users"] = users;
            return reply;
        }

        JObject AddAccount(UserRecord user, JObject body)
        {
            string claimed = (string)body["user_id"];
            int type = (int?)body["account_type"] ?? 0;
            string accountId = (string)body["account_id"];
            if (type == 0)
            {
                return Errors(ErrorAccountTypeNotSpecified);
            }
            if (string.IsNullOrEmpty(accountId))
            {
                return Errors(ErrorParamsIncorrect);
            }
            if (claimed != user.Id && !user.Accounts.Any(a => a.Id == claimed))
            {
                return Errors(ErrorAccountNotFoundToClaim);
            }
            var owner = _records.Users.FirstOrDefault(u => u.Accounts.Any(a => a.Type == type && a.Id == accountId));
            if (owner != null && owner != user)
            {
                return Errors(ErrorSocialAccountExists);
            }
            if (owner == null)
            {
                user.Accounts.Add(new Account { Type = type, Id = accountId, Username = (string)body["username"] });
            }
            return Errors();
        }

        JObject SaveUser(UserRecord user, JObject body)
        {
            var reply = Errors();
            var reads = body.SelectToken("platformTasks.mailItemRead") as JArray;
            if (reads != null)
            {
                foreach (var read in reads)
                {
                    var mail = user.Mailbox.FirstOrDefault(m => (int)m.Item["id"] == ((int?)read["mail_item_id"] ?? 0));
                    if (mail == null)
                    {
                        reply = Errors(ErrorMailItemNotFound);
                    }
                    else
                    {
                        mail.Read = true;
                    }
                }
            }
            uint now = Now();
            var sentUser = body["user"] as JObject;
            if (sentUser != null)
            {
                user.Username = (string)sentUser["username"] ?? user.Username;
                user.Email = (string)sentUser["email"] ?? user.Email;
                user.UpdatedOn = now;
            }
            var sentGame = body["userGame"] as JObject;
            if (sentGame != null)
            {
                // The client owns the public data and its flags; ids, times and the server's
                // maintenance/reset flags stay the server's.
                var game = (JObject)sentGame.DeepClone();
                foreach (var key in new[] { "id", "created_on", "maintenance", "reset" })
                {
                    game[key] = user.UserGame[key];
                }
                game["updated_on"] = now;
                user.UserGame = game;
            }
            if (body["userGameBucket"] != null)
            {
                user.Bucket = body["userGameBucket"].DeepClone();
                user.UserGame["updated_on"] = now;
            }
            return (bool?)body["return_user"] == true ? FullUser(user, reply) : reply;
        }

        JObject ChangeHc(UserRecord user, int? delta, bool spend)
        {
            // Spending is sent as a negative cost, earning as a positive amount.
            if (delta == null || (spend ? delta > 0 : delta < 0))
            {
                return Errors(ErrorParamsIncorrect);
            }
            if (user.Hc + delta.Value < 0)
            {
                var refused = Errors(ErrorParamsIncorrect);
                refused["current_hc"] = user.Hc;
                return refused;
            }
            user.Hc += delta.Value;
            return HcReply(user);
        }

        JObject InitialiseHc(UserRecord user, int? startBalance)
        {
            // Only a balance that has never been touched can be initialised.
            if (startBalance == null || startBalance < 0 || user.HcUsed)
            {
                var refused = Errors(ErrorParamsIncorrect);
                refused["current_hc"] = user.Hc;
                return refused;
            }
            user.Hc = startBalance.Value;
            return HcReply(user);
        }

        JObject HcReply(UserRecord user)
        {
            user.HcUsed = true;
            var reply = Errors();
            reply["hc_transaction_id"] = _records.NextTransaction++;
            reply["current_hc"] = user.Hc;
            return reply;
        }

        bool Authorise(HttpListenerRequest request, out UserRecord user)
        {
            user = null;
            string authorization = request.Headers["Authorization"];
            return !string.IsNullOrEmpty(request.Headers["device-id"])
                && authorization != null && authorization.StartsWith("Bearer ")
                && _tokens.TryGetValue(authorization.Substring(7), out user);
        }

        JObject FullUser(UserRecord user, JObject reply)
        {
            reply["time"] = Now();
            reply["serverVersion"] = Version;
            reply["user"] = UserJson(user);
            reply["userGame"] = user.UserGame.DeepClone();
            if (user.Bucket != null && user.Bucket.Type != JTokenType.Null)
            {
                reply["userGameBucket"] = user.Bucket.DeepClone();
            }
            return reply;
        }

        static JObject UserJson(UserRecord user)
        {
            return new JObject
            {
                ["id"] = user.Id,
                ["username"] = user.Username,
                ["email"] = user.Email,
                ["emailVerified"] = false,
                ["maintenance"] = false,
                ["created_on"] = user.CreatedOn,
                ["updated_on"] = user.UpdatedOn
            };
        }

        static JObject AccountJson(UserRecord user, Account account)
        {
            return new JObject
            {
                ["user_id"] = user.Id,
                ["account_type"] = account.Type,
                ["account_id"] = account.Id,
                ["username"] = account.Username ?? user.Username
            };
        }

        static JObject Errors(params int[] codes)
        {
            return new JObject { ["errors"] = new JArray(codes) };
        }

        static uint Now()
        {
            return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// A DLC file in the form the client's DataManager reads: a quote, a 16-character IV, a quote, then the
        /// Base64 of the JSON encrypted with AES-CFB128 (PKCS7) under the client build's placeholder key.
        /// </summary>
        static string DlcFile(string json)
        {
            string iv = Guid.NewGuid().ToString("N").Substring(0, 16);
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes("YOUR_16_BYTE_KEY");
                byte[] plain = Encoding.UTF8.GetBytes(json);
                byte[] cipher = aes.EncryptCfb(plain, Encoding.UTF8.GetBytes(iv), System.Security.Cryptography.PaddingMode.PKCS7, 128);
                return "\"" + iv + "\"" + Convert.ToBase64String(cipher);
            }
        }

        static string Md5(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }

        static void Reply(HttpListenerContext context, int status, JObject body)
        {
            ReplyText(context, status, body.ToString(Formatting.None));
        }

        static void ReplyText(HttpListenerContext context, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static void TryReply(HttpListenerContext context, int status, JObject body)
        {
            try
            {
                Reply(context, status, body);
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }
    }
}
