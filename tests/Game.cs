// Drives the example's scenes as a player would, without pacing, against the Firebase stand-in
// server that the tests start once on a free port; each game has PlayerPrefs of its own.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game
{
    private static readonly string Server;
    private static readonly HttpClient Http = new HttpClient();
    private readonly StringWriter log = new StringWriter();

    public readonly Host Host;
    public readonly string Prefs;
    public string Email = Guid.NewGuid().ToString("N") + "@example.com";

    static Game()
    {
        Server = Start();
    }

    public Game(string prefs = null)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Prefs);
        Console.SetOut(log);
        Host = new Host(false);
        Host.Frame();
    }

    public string Log => log.ToString();

    public void Do(params string[] commands) => Array.ForEach(commands, command => Host.Execute(command));

    /// <summary>Runs frames, giving replies time to come, until the condition holds.</summary>
    public void Until(Func<bool> condition, float seconds = 10f)
    {
        for (Stopwatch watch = Stopwatch.StartNew(); !condition(); Host.Frame())
        {
            Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out. Log:\n" + Log);
            Thread.Sleep(2);
        }
    }

    public static string Text(string name) => Any(name)?.GetComponent<TMP_Text>()?.text;
    public static bool Shown(string name) => GameObject.Find(name) != null;
    public static T Get<T>(string name) => Any(name).GetComponent<T>();
    public static GameObject Any(string name) => Engine.sceneObjects.FirstOrDefault(g => g.name == name);
    public static Vector3 At(string name) => Any(name).transform.position;

    public void SignUp(bool remember = false)
    {
        Do("click Sign Up", "type SignupEmail " + Email, "type SignupPassword secret123", remember ? "click SignupRememberMe" : "", "click SignupConfirm");
        Until(() => PlayerPrefs.HasKey("user_localId") && Text("PlayerDay") == "DAY #1");
    }

    /// <summary>A new player who signs up, picks a card and a name, and reaches the pharmacy.</summary>
    public string Enter(int card = 2)
    {
        string name = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
        SignUp();
        Do("click Play");
        Until(() => Shown("UsernamePanel"));
        Do("click Card" + card, "type Username " + name, "click Save");
        Until(() => Engine.loadedScene == 1);
        return name;
    }

    /// <summary>Loads the pharmacy again, as the next day does.</summary>
    public void Reload()
    {
        Engine.Run(() => UnityEngine.SceneManagement.SceneManager.LoadScene(1));
        Host.Frame();
    }

    /// <summary>Waits for the pharmacy's stats, then for the countdown to end.</summary>
    public void Ready()
    {
        Until(() => Text("StaminaLevel") != "Level");
        Host.Frames(5f);
    }

    /// <summary>Reads, or with a body patches (or puts), the player's record under path.</summary>
    public JsonNode Db(string path = "", string patch = null, string method = "PATCH")
    {
        string url = "http://" + Server + "/game-database.example/" + PlayerPrefs.GetString("user_localId") + path + ".json?auth=" + PlayerPrefs.GetString("user_idToken");
        HttpRequestMessage request = new HttpRequestMessage(patch == null ? HttpMethod.Get : new HttpMethod(method), url);
        request.Content = patch == null ? null : new StringContent(patch, Encoding.UTF8);
        return JsonNode.Parse(Http.Send(request).Content.ReadAsStringAsync().Result);
    }

    private static string Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        new FirebaseServer(address).Start();
        Environment.SetEnvironmentVariable("FIREBASE_EMULATOR_HOST", address);
        return address;
    }
}
