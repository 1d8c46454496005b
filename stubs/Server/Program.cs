// Stand-in for the app's backend server (and the Wikipedia query AuthorUtil sends): JSON POSTs as RestService sends them,
// the X-AUTH-TOKEN header naming the user, state in memory, read-only content from Data/.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuoteTestServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
            Console.WriteLine("Server stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        /// <summary>
        /// Starts the server on 127.0.0.1:port (0 picks a free port; app.Urls names it) and returns it running.
        /// </summary>
        public static WebApplication Start(int port, string dataFolder = null)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            var backend = new Backend(dataFolder ?? Path.Combine(AppContext.BaseDirectory, "Data"));
            app.Run(backend.Handle);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }

    /// <summary>
    /// A handler's view of the request: the caller (null without a known token) and the token to send back.
    /// </summary>
    public class Req
    {
        public Acct me;
        public string Host, NewToken;
        public Acct Me => me ?? throw new Refused(401);
    }

    public class Refused : Exception
    {
        public int Status;
        public Refused(int status) { Status = status; }
    }

    public partial class Backend
    {
        readonly Dictionary<string, Func<string, Req, object>> routes = new Dictionary<string, Func<string, Req, object>>();
        public const string TokenHeader = "X-AUTH-TOKEN";

        void On<T>(string url, Func<T, Req, object> handler) where T : new() =>
            routes[url] = (body, r) => handler(JsonConvert.DeserializeObject<T>(body) ?? new T(), r);

        static T Need<T>(T found) where T : class => found ?? throw new Refused(400);

        static T As<T>(object o) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o));

        public async Task Handle(HttpContext c)
        {
            var path = c.Request.Path.Value;
            if (path == "/w/api.php")
            {
                // Any request to this path, whatever its method or other query parameters, gets
                // this answer. The whole titles value is taken as one title, whereas the MediaWiki
                // API splits titles at "|" and answers with one page for each.
                await Write(c, Wiki(c.Request.Query["titles"].ToString().Replace("_", " ")));
                return;
            }
            if (!HttpMethods.IsPost(c.Request.Method) || !routes.TryGetValue(path, out var handler))
            {
                c.Response.StatusCode = 404;
                return;
            }
            var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
            var r = new Req { Host = "http://" + c.Request.Host };
            object answer;
            try
            {
                lock (this)
                {
                    tokens.TryGetValue(c.Request.Headers[TokenHeader].ToString(), out r.me);
                    answer = handler(body, r);
                }
            }
            catch (Refused e)
            {
                c.Response.StatusCode = e.Status;
                return;
            }
            if (r.NewToken != null)
                c.Response.Headers[TokenHeader] = r.NewToken;
            await Write(c, answer);
        }

        static Task Write(HttpContext c, object answer)
        {
            c.Response.ContentType = "application/json";
            return c.Response.WriteAsync(answer is JToken j ? j.ToString(Formatting.None) : JsonConvert.SerializeObject(answer));
        }

        /// <summary>
        /// The MediaWiki query answer for one title: the author's description as extract.
        /// </summary>
        JObject Wiki(string title)
        {
            var author = Catalog.FirstOrDefault(p => p.type == QuoteTest.Scripts.Messages.Playlists.PlaylistType.Author &&
                string.Equals(p.author ?? p.name, title, StringComparison.OrdinalIgnoreCase));
            var page = author == null
                ? new JObject { ["ns"] = 0, ["title"] = title, ["missing"] = "" }
                : new JObject { ["pageid"] = author.id, ["ns"] = 0, ["title"] = author.author ?? author.name, ["extract"] = author.description };
            if (author?.imageId != null)
                page["thumbnail"] = new JObject { ["source"] = author.imageId, ["width"] = 200, ["height"] = 200 };
            return new JObject { ["batchcomplete"] = "", ["query"] = new JObject { ["pages"] = new JObject { [author == null ? "-1" : author.id.ToString()] = page } } };
        }
    }
}
