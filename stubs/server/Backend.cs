// Stand-in for the press-review backend (mobile.php): a small HTTP server that computes every answer from its
// own data file (data.json) and the request. Requests are form POSTs with an "action" field:
//   /mobile.php                monitoraggi (the account's topics), token (stores the account's push token)
//   /{topic}/mobile.php        ultimi7, tagslineare, capitoli, rassegna
// Every topic request checks the credentials and the account's access to the topic; a refusal is a 403.
// Usage: MyRassegna.Server [http://127.0.0.1:5080/]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace MyRassegna.Server
{
    public class Account
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public List<string> Topics { get; set; } = new List<string>();
    }

    public class Tag
    {
        public int TagId { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
    }

    public class Article
    {
        public int Id { get; set; }
        public string Titolo { get; set; }
        public string Completo { get; set; }
        public string Link { get; set; }
        public string LinkImmagine { get; set; }
        public string Autore { get; set; }
        public DateTime PublishingDate { get; set; }
        public int TagId { get; set; }
        public string TipoFonte { get; set; }
    }

    public class Review
    {
        public int Id { get; set; }
        public DateTime Data { get; set; }
        public DateTime Modificato { get; set; }
        public List<Article> Articles { get; set; } = new List<Article>();
    }

    public class Topic
    {
        public string Lower { get; set; }
        public string Compact { get; set; }
        public string Full { get; set; }
        public string Link { get; set; }
        /// <summary>The tag tree in tree order: each child right after its parent, one level deeper.</summary>
        public List<Tag> Tags { get; set; } = new List<Tag>();
        public List<Review> Reviews { get; set; } = new List<Review>();
    }

    public class Data
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Topic> Topics { get; set; } = new List<Topic>();
    }

    public sealed class Backend : IDisposable
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, PropertyNameCaseInsensitive = true };

        readonly HttpListener listener = new HttpListener();

        public Data Data { get; }
        /// <summary>Push tokens by account email.</summary>
        public ConcurrentDictionary<string, string> Tokens { get; } = new ConcurrentDictionary<string, string>();
        /// <summary>The action of every request served, in order.</summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();
        public string Url { get; }

        public Backend(string url, string dataFile)
        {
            Url = url.EndsWith("/") ? url : url + "/";
            Data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile), Json);
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "backend" }.Start();
        }

        public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "data.json");

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                string form;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
                var fields = ParseForm(form + "&" + context.Request.Url.Query.TrimStart('?'));
                Requests.Enqueue(Get(fields, "action"));
                var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                object answer = path.Length == 1 && path[0] == "mobile.php" ? Account(fields)
                    : path.Length == 2 && path[1] == "mobile.php" ? TopicAction(path[0], fields)
                    : throw new Refused(404, "Not found");
                body = JsonSerializer.Serialize(answer, Json);
            }
            catch (Refused e)
            {
                status = e.Status;
                body = JsonSerializer.Serialize(new { error = e.Message }, Json);
            }
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        sealed class Refused : Exception
        {
            public int Status { get; }
            public Refused(int status, string message) : base(message) { Status = status; }
        }

        /// <summary>Reads a URL-encoded form as a web server does ('+' is a space).</summary>
        static Dictionary<string, string> ParseForm(string form)
        {
            var fields = new Dictionary<string, string>();
            foreach (var pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                fields.TryAdd(WebUtility.UrlDecode(parts[0]), parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "");
            }
            return fields;
        }

        static string Get(Dictionary<string, string> fields, string name) => fields.TryGetValue(name, out var value) ? value : "";

        Account Login(Dictionary<string, string> fields)
        {
            var account = Data.Accounts.FirstOrDefault(a => a.Email == Get(fields, "user_email"));
            if (account == null || account.Password != Get(fields, "user_password")) throw new Refused(403, "Wrong user or password");
            return account;
        }

        object Account(Dictionary<string, string> fields)
        {
            switch (Get(fields, "action"))
            {
                case "monitoraggi":
                    var account = Login(fields);
                    return account.Topics.Select(FindTopic).Select(t => new { t.Lower, t.Compact, t.Full, t.Link }).ToList();
                case "token":
                    var email = Get(fields, "user_email");
                    if (!Data.Accounts.Any(a => a.Email == email)) throw new Refused(403, "Unknown user");
                    Tokens[email] = Get(fields, "token");
                    return new { ok = true };
                default:
                    throw new Refused(400, "Unknown action");
            }
        }

        Topic FindTopic(string lower) => Data.Topics.FirstOrDefault(t => t.Lower == lower) ?? throw new Refused(404, "Unknown topic");

        object TopicAction(string lower, Dictionary<string, string> fields)
        {
            var account = Login(fields);
            if (!account.Topics.Contains(lower)) throw new Refused(403, "No access to this topic");
            var topic = FindTopic(lower);
            switch (Get(fields, "action"))
            {
                case "ultimi7":
                    var num = int.TryParse(Get(fields, "num"), out var n) ? n : 7;
                    return topic.Reviews.OrderByDescending(r => r.Data).Take(num).Select(r => new { r.Id, r.Data, r.Modificato }).ToList();
                case "tagslineare":
                    FindReview(topic, fields);
                    var tags = new Dictionary<string, object>();
                    foreach (var tag in topic.Tags) tags[tag.TagId.ToString()] = new { tag = tag.Name, tagId = tag.TagId, level = tag.Level, ordina = true };
                    return tags;
                case "capitoli":
                    var review = FindReview(topic, fields);
                    return topic.Tags.Select(t => new { id = t.TagId, capitolo = t.Name, numero = review.Articles.Count(a => a.TagId == t.TagId) }).ToList();
                case "rassegna":
                    return FindReview(topic, fields).Articles.Select(a => new
                    {
                        a.Id,
                        Titolo = Base64(a.Titolo),
                        Completo = Base64(a.Completo),
                        a.Link,
                        a.LinkImmagine,
                        a.Autore,
                        a.PublishingDate,
                        Tag = topic.Tags.FirstOrDefault(t => t.TagId == a.TagId)?.Name ?? "",
                        a.TagId,
                        a.TipoFonte
                    }).ToList();
                default:
                    throw new Refused(400, "Unknown action");
            }
        }

        /// <summary>The review named by its id (issue), else by its day (data=yyyyMMdd).</summary>
        static Review FindReview(Topic topic, Dictionary<string, string> fields)
        {
            var issue = Get(fields, "issue");
            var review = issue != "" ? topic.Reviews.FirstOrDefault(r => r.Id.ToString() == issue)
                : topic.Reviews.FirstOrDefault(r => r.Data.ToString("yyyyMMdd") == Get(fields, "data"));
            return review ?? throw new Refused(404, "Unknown review");
        }

        static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));

        public void Dispose() => listener.Close();

        static void Main(string[] args)
        {
            using var backend = new Backend(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/", DefaultDataFile);
            Console.WriteLine("Backend listening on " + backend.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
