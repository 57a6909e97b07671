/*
 * Writes the player's results back to the REST database at the end of a day. NextDay and
 * SaveProgress start six separate PATCH requests. Coins and reputation are parsed from the
 * on-screen labels, while speed, dash and stamina come from values DisplayUsername cached in
 * PlayerPrefs. The day counter is incremented locally before it is sent. Each request only logs
 * its outcome, so a failure neither stops the others nor changes the scene.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Proyecto26;
using UnityEngine.Networking;
using System;
using TMPro;
using FullSerializer;

public class EndOfDay : MonoBehaviour
{
    private string AuthKey = "YOUR_FIREBASE_API_KEY";
    private string databaseURL = "https://game-database.example";
    public static fsSerializer serializer = new fsSerializer();
    [SerializeField] private TMP_Text coins;
    [SerializeField] private TMP_Text reputations;

    public void NextDay()
    {
        SaveProgress();
    }

    private void SaveCoins()
    {
        // This removes the commas the N0 format added, so "1,700" becomes 1700; int.Parse throws
        // on any other non-digit text.
        int numberOnly = int.Parse(Regex.Replace(coins.text, ",", ""));

        // Values are sent as JSON strings, which matches the string fields DisplayUsername reads
        // back with int.Parse.
        string jsonData = "{\"coins\": \"" + numberOnly + "\"}";

        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        // The PATCH body carries only the coins key under the player's Items node.
        RestClient.Patch(databaseURL + "/" + user_localId + "/Items.json?auth=" + user_idToken, jsonData)
            .Then(response =>
            {
                Debug.Log("Coins Updated!");
            })
            .Catch(error =>
            {
                Debug.Log("Error updating coins: " + error);
            });
    }

    private void SaveReputation()
    {
        // Reputation is parsed from its label the same way as coins, with commas stripped first.
        int numberOnly = int.Parse(Regex.Replace(reputations.text, ",", ""));

        string jsonData = "{\"reputation\": \"" + numberOnly + "\"}";

        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Patch(databaseURL + "/" + user_localId + "/Items.json?auth=" + user_idToken, jsonData)
            .Then(response =>
            {
                Debug.Log("Reputation Updated!");
            })
            .Catch(error =>
            {
                Debug.Log("Error updating reputation: " + error);
            });
    }

    private void SaveMovementSpeed()
    {
        // This value comes from what GetMovementSpeed cached, not from any label.
        int numberOnly = PlayerPrefs.GetInt("user_speed");

        string jsonData = "{\"speed\": \"" + numberOnly + "\"}";

        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Patch(databaseURL + "/" + user_localId + "/Skills.json?auth=" + user_idToken, jsonData)
            .Then(response =>
            {
                Debug.Log("Speed Updated!");
            })
            .Catch(error =>
            {
                Debug.Log("Error updating speed: " + error);
            });
    }

    private void SaveDash()
    {
        // The flag is sent back exactly as GetDash cached it, for example "True".
        string boolVal = PlayerPrefs.GetString("user_dash");
        string jsonData = "{\"dash\": \"" + boolVal + "\"}";

        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Patch(databaseURL + "/" + user_localId + "/Skills.json?auth=" + user_idToken, jsonData)
            .Then(response =>
            {
                Debug.Log("Dash Updated!");
            })
            .Catch(error =>
            {
                Debug.Log("Error updating dash: " + error);
            });
    }

    private void SaveDay()
    {
        // The day is incremented before sending, so day 4 becomes 5 both locally and remotely; the
        // local value changes even if the request fails.
        int nextDay = PlayerPrefs.GetInt("user_day") + 1;
        // Store and save
        PlayerPrefs.SetInt("user_day", nextDay);

        string jsonData = "{\"day\": \"" + nextDay + "\"}";

        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        // The day sits on the player's root node, unlike the Items and Skills values.
        RestClient.Patch(databaseURL + "/" + user_localId + ".json?auth=" + user_idToken, jsonData)
            .Then(response =>
            {
                Debug.Log("Day Updated!");
            })
            .Catch(error =>
            {
                Debug.Log("Error updating day: " + error);
            });
    }

    private void SaveStamina()
    {
        int numberOnly = PlayerPrefs.GetInt("user_stamina");

        string jsonData = "{\"stamina\": \"" + numberOnly + "\"}";

        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Patch(databaseURL + "/" + user_localId + "/Skills.json?auth=" + user_idToken, jsonData)
            .Then(response =>
            {
                Debug.Log("Stamina Updated!");
            })
            .Catch(error =>
            {
                Debug.Log("Error updating stamina: " + error);
            });
    }

    public void SaveProgress()
    {
        // Each call only starts its request, and none of them waits for the others.
        SaveCoins();
        SaveReputation();
        SaveMovementSpeed();
        SaveDash();
        SaveDay();
        SaveStamina();
    }
}
