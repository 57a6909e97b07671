using System;

/// <summary>
/// The record that PostToDatabase puts for a new account. It reads the statics that SignUpUser
/// sets just before the call, and starts with no username on day 1, as the sign-up body does.
/// </summary>
[Serializable]
public class UserCollaterals
{
    public string localId;
    public string signupemail;
    public string signuppassword;
    public string username;
    public string day;

    public UserCollaterals()
    {
        localId = FirebaseController.localId;
        signupemail = FirebaseController.signupemail;
        signuppassword = FirebaseController.signuppassword;
        username = "";
        day = "1";
    }
}
