using System;

/// <summary>
/// A player's record in the database, and its Items and Skills children, as the scripts read
/// them. Every value is stored as a string.
/// </summary>
[Serializable]
public class User
{
    public string localId;
    public string signupemail;
    public string signuppassword;
    public string username;
    public string character;
    public string day;
    public string coins;
    public string reputation;
    public string speed;
    public string dash;
    public string stamina;
}
