// Stand-in for the account service (user center, game center and server list over HTTP); see
// README. A small HTTP server on this machine (address in accountservice.json) that answers the
// forms the game posts from its own state (accounts, tokens) and its settings (server list,
// version). Passwords arrive RSA-encrypted with the public key of HttpMsgUtils; the settings hold
// the private key. An activation code is always refused.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;
using Pomelo.DotNetClient;
using proto.platform;
using TianyuNewNetClient;

namespace StandIns
{
    public class AccountServiceSettings
    {
        public string host;
        public int port;
        public string privateKey;
        /// <summary>When set, an account must be activated by code before it can log in.</summary>
        public bool activationRequired;
        public UpdateVersionMessage version;
        public ServerEntry[] servers;

        public class ServerEntry
        {
            public int zoneId;
            public int iconId;
            public int serverId;
            public int logicId;
            /// <summary>0 maintenance, 1 smooth, 2 crowded, 3 hot.</summary>
            public int state;
            public int type;
            public string name;
            public int isPublic;
            public string host;
            public int port;
            public int sort;
            public int recommend;
            public string zoneName;
            public int zoneIndex;
        }
    }

    public class AccountService
    {
        private static readonly object sLock = new object();
        private static AccountService sRunning;
        private static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { IncludeFields = true };

        private readonly HttpListener mListener = new HttpListener();
        private readonly Dictionary<string, Account> mAccounts = new Dictionary<string, Account>();
        private readonly List<KeyValuePair<string, NameValueCollection>> mReports = new List<KeyValuePair<string, NameValueCollection>>();
        private int mNextUid = 100001;

        public AccountServiceSettings Settings { get; private set; }

        /// <summary>The address the game's settings point at, e.g. "http://127.0.0.1:18080/".</summary>
        public string Address
        {
            get { return "http://" + Settings.host + ":" + Settings.port + "/"; }
        }

        private AccountService(AccountServiceSettings settings)
        {
            Settings = settings;
        }

        /// <summary>The reports the game sent (chat monitoring ...), each with its path, oldest first.</summary>
        public KeyValuePair<string, NameValueCollection>[] Reports
        {
            get
            {
                lock (mAccounts)
                {
                    return mReports.ToArray();
                }
            }
        }

        public static AccountService Running
        {
            get { return sRunning; }
        }

        /// <summary>Starts listening on the address of accountservice.json (or of the given settings).</summary>
        public static AccountService Start(AccountServiceSettings settings = null)
        {
            lock (sLock)
            {
                if (sRunning == null)
                {
                    AccountService service = new AccountService(settings ?? StandInSettings.Load<AccountServiceSettings>("accountservice.json"));
                    service.mListener.Prefixes.Add(service.Address);
                    service.mListener.Start();
                    new Thread(service.Serve) { IsBackground = true, Name = "AccountService" }.Start();
                    sRunning = service;
                }
                return sRunning;
            }
        }

        public static void Stop()
        {
            lock (sLock)
            {
                if (sRunning != null)
                {
                    sRunning.mListener.Close();
                    sRunning = null;
                }
            }
        }

        /// <summary>Forgets all accounts: a fresh service on the same address.</summary>
        public static void Reset()
        {
            AccountServiceSettings settings = sRunning != null ? sRunning.Settings : null;
            Stop();
            if (settings != null)
            {
                Start(settings);
            }
        }

        private void Serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string reply;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        NameValueCollection form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                        lock (mAccounts)
                        {
                            reply = Answer(context.Request.Url.AbsolutePath, form);
                        }
                    }
                    byte[] body = Encoding.UTF8.GetBytes(reply);
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException || e is InvalidOperationException || e is ObjectDisposedException)
                {
                    // The client went away or the service was stopped while it answered: the
                    // request goes unanswered.
                }
            }
        }

        private string Answer(string path, NameValueCollection form)
        {
            int type;
            int.TryParse(form["type"], out type);
            if (path.EndsWith("/usercenter/user") && type == (int)RequestType.REGISTER)
            {
                return Json(Register(form["username"], form["password"]));
            }
            if (path.EndsWith("/usercenter/user") && type == (int)RequestType.LOGIN)
            {
                return Json(Login(form["username"], form["password"]));
            }
            if (path.EndsWith("/gamecenter/client/api") && type == (int)RequestType.LOGIN)
            {
                return Json(ServerList(form["username"]));
            }
            if (path.EndsWith("/gamecenter/client/api") && type == (int)RequestType.ExchangeActivationCode)
            {
                return Json(new LoginMessage { status = 0, message = "activation code refused" });
            }
            if (path.EndsWith("/gamecenter/client/api") && type == (int)RequestType.CheckVersion)
            {
                return Json(Settings.version);
            }
            // Reports the game sends (chat monitoring ...) are kept, without an answer of note.
            mReports.Add(new KeyValuePair<string, NameValueCollection>(path, form));
            return "{\"status\":1}";
        }

        private RegisterMessage Register(string name, string encryptedPassword)
        {
            if (string.IsNullOrEmpty(name) || mAccounts.ContainsKey(name))
            {
                return new RegisterMessage { status = 0, message = "account name not available" };
            }
            string password = Decrypt(encryptedPassword);
            if (string.IsNullOrEmpty(password))
            {
                return new RegisterMessage { status = 0, message = "password required" };
            }
            mAccounts[name] = new Account { Uid = mNextUid++, Password = password };
            return new RegisterMessage { status = 1, message = string.Empty };
        }

        private LoginMessage Login(string name, string encryptedPassword)
        {
            Account account;
            if (string.IsNullOrEmpty(name) || !mAccounts.TryGetValue(name, out account) || Decrypt(encryptedPassword) != account.Password)
            {
                return new LoginMessage { status = 0, message = "wrong account or password" };
            }
            // The activation code is always refused, so no account is ever activated.
            if (Settings.activationRequired)
            {
                return new LoginMessage { status = 208, message = "activation code required", username = account.Uid, channelName = name };
            }
            return new LoginMessage
            {
                status = 1,
                message = string.Empty,
                username = account.Uid,
                channelName = name,
                sign = Token(),
                time = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(),
                refreshToken = Token(),
                rechargeToken = Token(),
            };
        }

        /// <summary>
        /// The servers as "f0,...,f18|..." and, per zone where the account has roles,
        /// "zoneId,base64(JSON {loginInfo:[{id,count}]})".
        /// </summary>
        private SrvListMessage ServerList(string uid)
        {
            StringBuilder list = new StringBuilder();
            foreach (AccountServiceSettings.ServerEntry s in Settings.servers)
            {
                list.Append(string.Join(",", s.zoneId, s.iconId, s.serverId, s.logicId, s.state, s.type, s.name, s.isPublic, s.host, s.port, s.sort,
                    0, 0, 0, 0, s.recommend, 0, s.zoneName, s.zoneIndex)).Append('|');
            }
            List<string> roleCounts = new List<string>();
            foreach (IGrouping<int, AccountServiceSettings.ServerEntry> zone in Settings.servers.GroupBy(s => s.zoneId))
            {
                var loginInfo = zone.Select(s => new { id = s.serverId, count = GameServer.CountRoles(uid, s.logicId) }).Where(c => c.count > 0).ToList();
                if (loginInfo.Count > 0)
                {
                    string json = JsonSerializer.Serialize(new { loginInfo = loginInfo });
                    roleCounts.Add(zone.Key + "," + Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
                }
            }
            return new SrvListMessage { status = 1, message = string.Empty, srvList = list.ToString(), rolebasic = string.Join("|", roleCounts) };
        }

        private string Decrypt(string encrypted)
        {
            if (string.IsNullOrEmpty(encrypted))
            {
                return null;
            }
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportFromPem(Settings.privateKey);
                    return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encrypted), RSAEncryptionPadding.Pkcs1));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Token()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        private static string Json(object message)
        {
            return JsonSerializer.Serialize(message, message.GetType(), sJson);
        }

        private class Account
        {
            public int Uid;
            public string Password;
        }
    }
}
