// A stand-in for Firebase's Identity Toolkit, Secure Token and Realtime Database REST endpoints, for local runs and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class FirebaseServer
{
    private const string Alphanumerics = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
    private readonly object gate = new object();
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, (string Password, string LocalId)> accounts = new Dictionary<string, (string, string)>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> idTokens = new Dictionary<string, string>();
    private readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();
    private readonly Dictionary<string, JsonNode> databases = new Dictionary<string, JsonNode>();

    public FirebaseServer(string address)
    {
        listener.Prefixes.Add("http://" + address + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(Listen) { IsBackground = true }.Start();
    }

    private void Listen()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Serve(context));
        }
    }

    private void Serve(HttpListenerContext context)
    {
        (int Status, string Body) reply;
        try
        {
            reply = Handle(context.Request);
        }
        catch (Exception)
        {
            reply = Error(400, "INVALID_REQUEST");
        }
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            context.Response.Abort();
        }
    }

    private (int, string) Handle(HttpListenerRequest request)
    {
        string[] url = request.RawUrl.Split('?', 2);
        List<string> path = url[0].Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
        string host = path[0];
        path.RemoveAt(0);
        string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        // The key query parameter is never checked here, unlike Firebase, which refuses these
        // requests without a valid API key.
        if (host == "identitytoolkit.googleapis.com" || host == "securetoken.googleapis.com")
        {
            JsonNode input = JsonNode.Parse(text);
            lock (gate)
            {
                switch (host + "/" + string.Join("/", path))
                {
                    case "identitytoolkit.googleapis.com/v1/accounts:signUp":
                        return SignUp(Text(input, "email"), Text(input, "password"));
                    case "identitytoolkit.googleapis.com/v1/accounts:signInWithPassword":
                        return SignIn(Text(input, "email"), Text(input, "password"));
                    case "identitytoolkit.googleapis.com/v1/accounts:sendOobCode":
                        // No email is sent here, unlike Firebase, which mails a reset link; the
                        // stub only answers whether the address has an account.
                        return accounts.ContainsKey(Text(input, "email")) ? (200, new JsonObject { ["email"] = Text(input, "email") }.ToJsonString()) : Error(400, "EMAIL_NOT_FOUND");
                    case "securetoken.googleapis.com/v1/token":
                        return Refresh(Text(input, "refresh_token"));
                    default:
                        return Error(404, "NOT_FOUND");
                }
            }
        }
        if (path.Count > 0 && path[^1].EndsWith(".json"))
        {
            path[^1] = path[^1][..^5];
        }
        path.RemoveAll(segment => segment == "");
        string token = (url.Length > 1 ? url[1] : "").Split('&').Where(pair => pair.StartsWith("auth=")).Select(pair => Uri.UnescapeDataString(pair[5..])).FirstOrDefault();
        lock (gate)
        {
            // Any issued ID token opens every path of every database and never expires, unlike
            // Firebase, whose ID tokens expire after an hour and whose access follows the
            // database's security rules.
            if (token == null || !idTokens.ContainsKey(token))
            {
                return (401, "{\"error\":\"Permission denied\"}");
            }
            // Only GET, PUT and PATCH are served; Firebase also takes POST and DELETE.
            switch (request.HttpMethod)
            {
                case "GET":
                    JsonNode node = databases.GetValueOrDefault(host);
                    foreach (string key in path)
                    {
                        node = (node as JsonObject)?[key];
                    }
                    return (200, node?.ToJsonString() ?? "null");
                case "PUT":
                    JsonNode value = JsonNode.Parse(text);
                    string reply = value?.ToJsonString() ?? "null";
                    // A null written by PUT or PATCH is kept as a JSON null, unlike Firebase,
                    // which deletes that node.
                    Reach(host, path, path.Count - 1)[path[^1]] = value;
                    return (200, reply);
                case "PATCH":
                    JsonObject patch = (JsonObject)JsonNode.Parse(text);
                    JsonObject target = Reach(host, path, path.Count);
                    foreach (KeyValuePair<string, JsonNode> pair in patch)
                    {
                        target[pair.Key] = pair.Value?.DeepClone();
                    }
                    return (200, patch.ToJsonString());
                default:
                    return (405, "{\"error\":\"Method not allowed\"}");
            }
        }
    }

    /// <summary>
    /// No email format or password length check here, unlike Firebase, which answers INVALID_EMAIL
    /// or WEAK_PASSWORD.
    /// </summary>
    private (int, string) SignUp(string email, string password)
    {
        if (accounts.ContainsKey(email))
        {
            return Error(400, "EMAIL_EXISTS");
        }
        accounts[email] = (password, RandomNumberGenerator.GetString(Alphanumerics, 28));
        return SignIn(email, password);
    }

    private (int, string) SignIn(string email, string password)
    {
        if (!accounts.TryGetValue(email, out var account) || account.Password != password)
        {
            return Error(400, "INVALID_LOGIN_CREDENTIALS");
        }
        JsonObject reply = new JsonObject
        {
            ["localId"] = account.LocalId,
            ["idToken"] = Issue(idTokens, account.LocalId),
            ["refreshToken"] = Issue(refreshTokens, account.LocalId),
        };
        return (200, reply.ToJsonString());
    }

    private (int, string) Refresh(string refreshToken)
    {
        if (!refreshTokens.TryGetValue(refreshToken, out string localId))
        {
            return Error(400, "INVALID_REFRESH_TOKEN");
        }
        JsonObject reply = new JsonObject
        {
            ["id_token"] = Issue(idTokens, localId),
            ["refresh_token"] = Issue(refreshTokens, localId),
        };
        return (200, reply.ToJsonString());
    }

    private JsonObject Reach(string host, List<string> path, int count)
    {
        if (!(databases.GetValueOrDefault(host) is JsonObject node))
        {
            node = new JsonObject();
            databases[host] = node;
        }
        for (int i = 0; i < count; i++)
        {
            if (!(node[path[i]] is JsonObject child))
            {
                child = new JsonObject();
                node[path[i]] = child;
            }
            node = child;
        }
        return node;
    }

    private static string Issue(Dictionary<string, string> issued, string localId)
    {
        string token = RandomNumberGenerator.GetString(Alphanumerics, 64);
        issued.Add(token, localId);
        return token;
    }

    private static string Text(JsonNode input, string key)
    {
        return (string)input[key] ?? "";
    }

    private static (int, string) Error(int code, string message)
    {
        return (code, new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } }.ToJsonString());
    }
}
