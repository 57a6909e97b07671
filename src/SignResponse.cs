using System;

/// <summary>
/// The fields of the sign-up and log-in reply that FirebaseController reads.
/// </summary>
[Serializable]
public class SignResponse
{
    public string localId;
    public string idToken;
    public string refreshToken;
}
