// Stand-in for the game's own server (gateway.php?action=...): checks the hash, keeps players in memory, answers each action.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Gateway
{
    public class Server
    {
        public const string DefaultPrefix = "http://localhost:12080/";
        public const string DefaultVersionUrl = "https://play.example/store/apps/details?id=com.example.app2";
        public const int DefaultStartEnergy = 6;
        public const string DefaultCryptoKey = "YOUR_CRYPTO_KEY";

        /// <summary>Base URL listened on, ending with "/".</summary>
        public string Prefix { get; }
        /// <summary>version answers version_ok "1" when true, else "0" with VersionUrl.</summary>
        public bool VersionOk;
        public string VersionUrl;
        /// <summary>Daily energy of a player met for the first time (also max_nrj of the bank answer).</summary>
        public int StartEnergy;
        /// <summary>Friends invited by a player met for the first time (they join on other devices).</summary>
        public int StartFriends;
        /// <summary>Key of the hash check, Config.CryptoKey's default unless env GATEWAY_CRYPTO_KEY is set.</summary>
        public string CryptoKey;
        /// <summary>Where one line per request is written; null: silent.</summary>
        public TextWriter Log;

        readonly Story story;
        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        readonly object gate = new object();
        readonly byte[] icon = IconPng.Solid(64, 0xE0, 0x4A, 0x86);
        HttpListener listener;
        Thread loop;

        class BadRequest : Exception
        {
            public BadRequest(string message) : base(message) { }
        }

        public Server(string prefix = DefaultPrefix, string storyPath = null)
        {
            Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            story = new Story(storyPath ?? Path.Combine(AppContext.BaseDirectory, "story.json"));
            Reset();
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(Prefix);
            listener.Start();
            loop = new Thread(Loop) { IsBackground = true, Name = "Gateway" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            loop.Join();
            listener = null;
        }

        /// <summary>Forgets every player and puts the settings back to their defaults (env GATEWAY_VERSION_OK=0,
        /// GATEWAY_VERSION_URL, GATEWAY_START_ENERGY and GATEWAY_FRIENDS change them).</summary>
        public void Reset()
        {
            lock (gate)
            {
                players.Clear();
                VersionOk = Environment.GetEnvironmentVariable("GATEWAY_VERSION_OK") != "0";
                VersionUrl = Environment.GetEnvironmentVariable("GATEWAY_VERSION_URL") ?? DefaultVersionUrl;
                StartEnergy = int.TryParse(Environment.GetEnvironmentVariable("GATEWAY_START_ENERGY"), out int e) ? e : DefaultStartEnergy;
                StartFriends = int.TryParse(Environment.GetEnvironmentVariable("GATEWAY_FRIENDS"), out int f) ? f : 0;
                CryptoKey = Environment.GetEnvironmentVariable("GATEWAY_CRYPTO_KEY") ?? DefaultCryptoKey;
            }
        }

        /// <summary>The player kept for this user_id, made as a new player (1/1/1, StartEnergy, StartFriends) when unknown.</summary>
        public Player GetPlayer(string userId)
        {
            lock (gate)
            {
                if (!players.TryGetValue(userId, out Player p))
                {
                    p = new Player(userId, StartEnergy) { Filleuls = StartFriends };
                    players[userId] = p;
                }
                return p;
            }
        }

        void Loop()
        {
            HttpListener l = listener;
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; } // closed by Stop
                try { Handle(ctx); }
                catch (Exception e)
                {
                    Log?.WriteLine("error: " + e);
                    try { Send(ctx.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
                }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            if (req.HttpMethod == "GET" && path == "/icon.png")
            {
                Send(ctx.Response, 200, "image/png", icon);
                return;
            }
            if (req.HttpMethod != "POST" || path != "/gateway.php")
            {
                Reply(ctx, 404, "no such page");
                return;
            }
            string action = req.QueryString["action"];
            Dictionary<string, string> form = ReadForm(req);
            if (!HashOk(form))
            {
                Reply(ctx, 403, "wrong hash");
                Log?.WriteLine(action + " -> 403 wrong hash");
                return;
            }
            Dictionary<string, string> answer;
            try
            {
                if (!form.TryGetValue("user_id", out string userId) || userId == string.Empty)
                    throw new BadRequest("no user_id");
                lock (gate) answer = Answer(action, req.QueryString["ab_key"], form, GetPlayer(userId));
            }
            catch (BadRequest e)
            {
                Reply(ctx, 400, e.Message);
                Log?.WriteLine(action + " -> 400 " + e.Message);
                return;
            }
            if (answer == null)
            {
                Reply(ctx, 404, "unknown action");
                Log?.WriteLine(action + " -> 404");
                return;
            }
            string json = Story.Json(answer);
            Send(ctx.Response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json));
            Log?.WriteLine(action + " -> " + json);
        }

        void Reply(HttpListenerContext ctx, int status, string text)
        {
            Send(ctx.Response, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        static void Send(HttpListenerResponse res, int status, string contentType, byte[] body)
        {
            res.StatusCode = status;
            res.ContentType = contentType;
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
            res.Close();
        }

        /// <summary>Form fields of an url-encoded or multipart body.</summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            var form = new Dictionary<string, string>();
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            string type = req.ContentType ?? string.Empty;
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
            {
                string boundary = "--" + type.Substring(b + 9).Split(';')[0].Trim('"', ' ');
                foreach (string part in body.Split(boundary))
                {
                    int end = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    int n = part.IndexOf("name=\"", StringComparison.Ordinal);
                    if (end < 0 || n < 0 || n > end) continue;
                    string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
                    string value = part.Substring(end + 4);
                    form[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                }
                return form;
            }
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[Decode(name)] = Decode(value);
            }
            return form;
        }

        static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        /// <summary>GetWWWCrypt's hash: md5 of the values in SortedDictionary key order, then the key.</summary>
        bool HashOk(Dictionary<string, string> form)
        {
            if (!form.TryGetValue("hash", out string hash)) return false;
            var sorted = new SortedDictionary<string, string>();
            foreach (var kv in form)
                if (kv.Key != "hash") sorted[kv.Key] = kv.Value;
            var text = new StringBuilder();
            foreach (string v in sorted.Values) text.Append(v);
            text.Append(CryptoKey);
            string expected = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text.ToString())));
            return string.Equals(hash, expected, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The reply to one action, or null when the action is unknown.</summary>
        Dictionary<string, string> Answer(string action, string abKey, Dictionary<string, string> form, Player p)
        {
            var r = new Dictionary<string, string>();
            switch (action)
            {
                case "histoire_progress":
                    return Position(p);
                case "histoire_spendenergie":
                    return Spend(p, form);
                case "chapter_reboot":
                    int ch = Int(form, "chapitre");
                    if (story.Row(ch, 1, 1) == null) throw new BadRequest("no chapter " + ch);
                    p.Chapitre = ch;
                    p.Scene = 1;
                    p.Phrase = 1;
                    r["ok"] = "1";
                    return r;
                case "imagegain_unlock":
                    string image = Text(form, "image");
                    if (image == string.Empty) throw new BadRequest("no image");
                    if (!p.Images.Contains(image)) p.Images.Add(image);
                    r["ok"] = "1";
                    return r;
                case "imagegain_get":
                    r["image"] = string.Join(",", p.Images);
                    return r;
                case "actu":
                    r["actu_id"] = "1";
                    r["actu_text"] = "Nouveau : le chapitre 2 est arrivé ! Retrouve Gabriel et Lucas dès maintenant.";
                    return r;
                case "version":
                    r["version_ok"] = VersionOk ? "1" : "0";
                    if (!VersionOk) r["version_url"] = VersionUrl;
                    return r;
                case "ab_get":
                    if (abKey == "bank")
                    {
                        r["max_nrj"] = StartEnergy.ToString();
                        int[] paliers = { 10, 25, 50, 100, 200, 400, 800, 1500 };
                        for (int i = 0; i < paliers.Length; i++) r["palier" + i] = paliers[i].ToString();
                        r["palier_early"] = "30";
                        r["bv"] = "v1";
                        r["cohorte"] = "1";
                        return r;
                    }
                    if (abKey == "secret")
                    {
                        r["cohorte"] = "1";
                        return r;
                    }
                    return null;
                case "web_purchase_secret_check":
                    r["ok"] = "0"; // nothing is ever paid on the web here
                    return r;
                case "moreApps":
                    r["url"] = "https://play.example/store/apps/details?id=com.example.app3";
                    r["img"] = Prefix + "icon.png";
                    return r;
                case "getfaq":
                    r["faq"] = Story.Json(Faq());
                    return r;
                case "token_save":
                    string name = Text(form, "token_name");
                    if (name == string.Empty) throw new BadRequest("no token_name");
                    p.Tokens[name] = Text(form, "token_value");
                    r["ok"] = "1";
                    return r;
                case "token_getall":
                    return new Dictionary<string, string>(p.Tokens);
                case "push_register":
                    p.PushPlatform = Text(form, "platform");
                    p.PushToken = Text(form, "token");
                    r["ok"] = "1";
                    return r;
                case "playerStats":
                    p.Churn = Text(form, "churn");
                    r["ok"] = "1";
                    return r;
                case "energie_get":
                    r["energie"] = p.Energie.ToString();
                    r["energie_bonus"] = p.EnergieBonus.ToString();
                    return r;
                case "filleuls_get":
                    r["nb"] = p.Filleuls.ToString();
                    return r;
                case "video_jour":
                    // The daily video bonus is open while the player's daily energy is below its start value.
                    r["video_jour"] = p.Energie < StartEnergy ? "1" : "0";
                    return r;
                case "timestamp":
                    r["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                    return r;
                default:
                    return null;
            }
        }

        static List<Dictionary<string, string>> Faq()
        {
            return new List<Dictionary<string, string>>
            {
                new Dictionary<string, string> { ["q"] = "Comment contacter le support ?", ["r"] = "Écris-nous par e-mail, nous répondons sous 48 heures.", ["act"] = "email" },
                new Dictionary<string, string> { ["q"] = "Où suivre les nouveautés ?", ["r"] = "Sur notre page Facebook : chaque nouveau chapitre y est annoncé.", ["act"] = "fbpage" },
                new Dictionary<string, string> { ["q"] = "Comment avoir plus d'énergie ?", ["r"] = "L'énergie revient chaque jour ; tu peux aussi en prendre à la banque.", ["act"] = "banque" },
                new Dictionary<string, string> { ["q"] = "Ma progression est-elle gardée ?", ["r"] = "Oui, le serveur garde ton chapitre et tes choix.", ["act"] = "none" },
            };
        }

        /// <summary>The player's place in the story: its row, the answer-B row and the secret row when there are.</summary>
        Dictionary<string, string> Position(Player p)
        {
            Dictionary<string, string> row = story.Row(p.Chapitre, p.Scene, p.Phrase);
            if (row == null) throw new InvalidOperationException("no story row " + p.Chapitre + "/" + p.Scene + "/" + p.Phrase);
            var r = new Dictionary<string, string>
            {
                ["chapitre"] = p.Chapitre.ToString(),
                ["scene"] = p.Scene.ToString(),
                ["phrase"] = p.Phrase.ToString(),
                ["phrase2"] = "0",
                ["influence"] = p.InfluenceTotal().ToString(),
                ["info"] = Story.Json(row),
                ["energie"] = p.Energie.ToString(),
                ["energie_bonus"] = p.EnergieBonus.ToString(),
            };
            string alternative = Story.Field(row, "alternative");
            if (alternative != string.Empty)
            {
                r["phrase2"] = alternative;
                r["alternative"] = Story.Json(SameScene(p.Chapitre, p.Scene, alternative));
            }
            string[] type = Story.Field(row, "type").Split(',');
            if (type[0] == "secret" && type.Length > 1)
                r["secret"] = Story.Json(SameScene(p.Chapitre, p.Scene, type[1]));
            return r;
        }

        Dictionary<string, string> SameScene(int chapitre, int scene, string phrase)
        {
            Dictionary<string, string> row = int.TryParse(phrase, out int n) ? story.Row(chapitre, scene, n) : null;
            if (row == null) throw new InvalidOperationException("no story row " + chapitre + "/" + scene + "/" + phrase);
            return row;
        }

        /// <summary>One screen further: from the posted place, by the posted next, for one energy.</summary>
        Dictionary<string, string> Spend(Player p, Dictionary<string, string> form)
        {
            if (p.Energie + p.EnergieBonus <= 0)
            {
                Dictionary<string, string> refused = Position(p);
                refused["ok"] = "0";
                return refused;
            }
            int c = Int(form, "chapitre"), s = Int(form, "scene"), ph = Int(form, "phrase");
            if (story.Row(c, s, ph) == null) throw new BadRequest("no story row " + c + "/" + s + "/" + ph);
            string next = Text(form, "next");
            if (next == "-2") { c++; s = 1; ph = 1; }
            else if (next == "-1") { s++; ph = 1; }
            else if (int.TryParse(next, out int n) && n > 0) ph = n;
            else throw new BadRequest("bad next \"" + next + "\"");
            if (story.Row(c, s, ph) == null) throw new BadRequest("no story row " + c + "/" + s + "/" + ph);

            if (form.ContainsKey("influence")) p.Influence[Int(form, "chapitre")] = Int(form, "influence");
            if (p.Energie > 0) p.Energie--;
            else p.EnergieBonus--;
            p.Chapitre = c;
            p.Scene = s;
            p.Phrase = ph;
            Dictionary<string, string> r = Position(p);
            r["ok"] = "1";
            return r;
        }

        static string Text(Dictionary<string, string> form, string field)
        {
            return form.TryGetValue(field, out string v) ? v : string.Empty;
        }

        static int Int(Dictionary<string, string> form, string field)
        {
            if (!int.TryParse(Text(form, field), out int n)) throw new BadRequest("bad " + field);
            return n;
        }
    }
}
