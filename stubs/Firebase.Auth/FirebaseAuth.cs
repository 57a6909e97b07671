// Stand-in for Firebase Authentication's FirebaseAuth: the password reset asks the Identity
// Toolkit endpoint (the Firebase stand-in server through FIREBASE_EMULATOR_HOST) and the task
// faults on an error reply.
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace Firebase.Auth
{
    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public Task SendPasswordResetEmailAsync(string email)
        {
            string body = "{\"requestType\":\"PASSWORD_RESET\",\"email\":" + JsonValue.Create(email).ToJsonString() + "}";
            return UnityWebRequest.Send("POST", "https://identitytoolkit.googleapis.com/v1/accounts:sendOobCode", body).ContinueWith(task =>
            {
                if (task.Result.error != null)
                {
                    throw new Exception(task.Result.error + "\n" + task.Result.text);
                }
            }, TaskScheduler.Default);
        }
    }
}
