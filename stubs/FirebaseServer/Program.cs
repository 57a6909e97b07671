// Runs the stand-in for Firebase's Identity Toolkit, Secure Token and Realtime Database REST endpoints, for local runs and tests.
using System;
using System.Threading;

internal static class Program
{
    private static void Main(string[] args)
    {
        FirebaseServer server = new FirebaseServer(args[0]);
        server.Start();
        Console.WriteLine("Firebase stand-in listening on http://" + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }
}
