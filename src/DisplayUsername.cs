/*
 * Loads the signed-in player's profile from a REST database when the scene starts and fills the
 * HUD: the day, the chosen character, the username, coins, reputation, and the speed, dash and
 * stamina upgrade levels with their costs. Each getter builds its own GET request from the localId
 * and idToken kept in PlayerPrefs. It parses the JSON into a User with FullSerializer and writes
 * only to its own labels. Day, coins, speed, stamina and dash are also cached in PlayerPrefs, and
 * EndOfDay reads several of them back when saving. Missing data mostly loads scene 1, and request
 * errors mostly load scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Proyecto26;
using UnityEngine.Networking;
using TMPro;
using FullSerializer;

public class DisplayUsername : MonoBehaviour
{
    /// <summary>
    /// Each getter appends /{localId}.json, /{localId}/Items.json or /{localId}/Skills.json to this
    /// base, plus the idToken as the auth query parameter.
    /// </summary>
    private string databaseURL = "https://game-database.example";
    [SerializeField] private TMP_Text playerDay;
    [SerializeField] private TMP_Text playerName;
    [SerializeField] private TMP_Text playerCoins;
    [SerializeField] private TMP_Text playerReps;
    [SerializeField] private TMP_Text speedLvl;
    [SerializeField] private TMP_Text speedLvlcost;
    [SerializeField] private TMP_Text dashLvl;
    [SerializeField] private TMP_Text dashLvlcost;
    [SerializeField] private TMP_Text staminaLvl;
    [SerializeField] private TMP_Text staminaLvlcost;
    [SerializeField] private TMP_Dropdown qualityDropdown;
    /// <summary>
    /// This array is indexed by the stored character value, and GetCharacter activates only the
    /// matching entry.
    /// </summary>
    [SerializeField] private GameObject[] characters = new GameObject[6];

    /// <summary>
    /// One serializer instance is shared by every getter to map parsed JSON onto User.
    /// </summary>
    public static fsSerializer serializer = new fsSerializer();

    /// <summary>
    /// All eight requests start here without waiting on each other, and their callbacks run later.
    /// Any callback may switch scenes, so one failure can leave the scene before the other requests
    /// finish.
    /// </summary>
    private void Awake()
    {
        GetDay();
        // If no character ends up visible, this loads scene 1 no matter what the other requests
        // return.
        GetCharacter();
        GetUsername();
        GetCoins();
        GetReputation();
        GetMovementSpeed();
        GetDash();
        GetStamina();
    }

    private void GetUsername()
    {
        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        // This is the same whole-profile request that GetCharacter and GetDay make; each getter
        // fetches it separately.
        RestClient.Get(databaseURL + "/" + user_localId + ".json?auth=" + user_idToken)
            .Then(response =>
            {
                fsData data = fsJsonParser.Parse(response.Text);
                User usersData = null;
                // The null check below covers the case where nothing was deserialized into
                // usersData.
                serializer.TryDeserialize(data, ref usersData);
                // An empty username leaves the label unchanged, and this request has no Catch, so
                // an error leaves the screen as it was.
                if (usersData != null && usersData.username != "")
                {
                    string username = usersData.username;

                    playerName.text = "Username: " + username;
                }
            });
    }

    private void GetCharacter()
    {
        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Get(databaseURL + "/" + user_localId + ".json?auth=" + user_idToken)
            .Then(response =>
            {
                fsData data = fsJsonParser.Parse(response.Text);
                User usersData = null;
                serializer.TryDeserialize(data, ref usersData);
                if (usersData != null){
                    // The character field is a numeric string, and int.Parse throws on anything
                    // else; for example "2" shows characters[2] and hides the other slots.
                    int characterIndex = int.Parse(usersData.character);

                    // Every slot is set each time, so exactly one non-null character is active
                    // when the index is in range.
                    for (int index = 0; index < characters.Length; index++)
                    {
                        if (index == characterIndex)
                        {
                            characters[index].SetActive(true);
                        }
                        else
                        {
                            characters[index].SetActive(false);
                        }
                    }

                    // An index outside 0 to length-1 leaves every character hidden, and this sends
                    // the player to scene 1.
                    if (AreAllCharactersInactive())
                    {
                        SceneManager.LoadScene(1);
                    }
                }  else {
                    Debug.LogWarning("Deserialization failed. User data is null.");
                    SceneManager.LoadScene(1);
                }
            })
            .Catch(error =>
            {
                Debug.Log("Failed to get Character: " + error + "\nReturning to Main Menu");
                // A request error goes to scene 0 rather than scene 1.
                SceneManager.LoadScene(0);
            });
    }

    public bool AreAllCharactersInactive()
    {
        foreach (GameObject characterObject in characters)
        {
            if (characterObject != null && characterObject.activeSelf)
            {
                return false;
            }
        }
        return true;
    }

    private void GetDay()
    {
        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Get(databaseURL + "/" + user_localId + ".json?auth=" + user_idToken)
            .Then(response =>
            {
                fsData data = fsJsonParser.Parse(response.Text);
                User usersData = null;
                serializer.TryDeserialize(data, ref usersData);
                // A day of 0 or below is treated the same as a null user and falls to the default
                // branch.
                int day = usersData != null ? int.Parse(usersData.day) : 0;
                

                if (usersData != null && day > 0)
                {
                    day = int.Parse(usersData.day);
                    playerDay.text = "Day #" + day;

                    // The day is cached so that EndOfDay.SaveDay can increment it.
                    PlayerPrefs.SetInt("user_day", day);
                }
                else
                {
                    Debug.LogWarning("Deserialization failed or invalid day value. Setting default day.");

                    // The fallback stores day 1 and then leaves for scene 1.
                    int defaultDay = 1;
                    playerDay.text = "Day #" + defaultDay;

                    PlayerPrefs.SetInt("user_day", defaultDay);

                    SceneManager.LoadScene(1);
                }
            })
            .Catch(error =>
            {

                Debug.Log("Failed to get Day: " + error);
                // On a request error the last cached day is shown; PlayerPrefs.GetInt returns 0 if
                // no day was ever stored.
                int savedDay = PlayerPrefs.GetInt("user_day");
                playerDay.text = "Day #" + savedDay;
            });
    }

    private void GetCoins()
    {
        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        // Coins and reputation live under the Items child node, so User is filled from that node
        // here.
        RestClient.Get(databaseURL + "/" + user_localId + "/Items.json?auth=" + user_idToken)
            .Then(response =>
            {
                fsData data = fsJsonParser.Parse(response.Text);
                User usersData = null;
                serializer.TryDeserialize(data, ref usersData);
                if (usersData != null)
                {
                    // 500 is added to the stored amount each time this runs; for example a stored
                    // "1200" shows as 1,700 and is cached as 1700.
                    int userCoins = int.Parse(usersData.coins) + 500;

                    // The N0 format adds group separators and no decimals, and EndOfDay strips the
                    // commas before parsing this text back.
                    playerCoins.text = userCoins.ToString("N0");

                    PlayerPrefs.SetInt("user_coins", userCoins);
                }
                else
                {
                    Debug.Log("Deserialization failed. User is null.");
                    SceneManager.LoadScene(1);
                }
            })
            .Catch(error =>
            {
                Debug.Log("Failed to get Coins: " + error + "\nReturning to Main Menu");
                SceneManager.LoadScene(0);
            });
    }

    private void GetReputation()
    {
        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Get(databaseURL + "/" + user_localId + "/Items.json?auth=" + user_idToken)
            .Then(response =>
            {
                fsData data = fsJsonParser.Parse(response.Text);
                User usersData = null;
                serializer.TryDeserialize(data, ref usersData);
                if (usersData != null)
                {
                    // Reputation is only shown and not cached, because EndOfDay saves it from this
                    // label's text.
                    int userRep = int.Parse(usersData.reputation);

                    playerReps.text = userRep.ToString("N0");
                }
                else
                {
                    Debug.Log("Deserialization failed. User is null.");
                    SceneManager.LoadScene(1);
                }
            })
            .Catch(error =>
            {
                Debug.Log("Failed to get Reputation Points: " + error + "\nReturning to Main Menu");
                SceneManager.LoadScene(0);
            });
    }

    private void GetMovementSpeed()
    {
        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        // Speed, dash and stamina all come from the Skills child node.
        RestClient.Get(databaseURL + "/" + user_localId + "/Skills.json?auth=" + user_idToken)
            .Then(response =>
            {
                fsData data = fsJsonParser.Parse(response.Text);
                User usersData = null;
                serializer.TryDeserialize(data, ref usersData);

                if (usersData != null)
                {

                    int userSpeed = int.Parse(usersData.speed);

                    // Level 20 or above counts as maxed, so the cost shows as --- and the label
                    // turns white.
                    if (userSpeed >= 20)
                    {
                        speedLvl.text = "Level " + userSpeed.ToString("N0") + "[MAX]";
                        speedLvlcost.text = "Cost: ---";

                        Color maxlvl = new Color(1f, 1f, 1f);

                        speedLvl.color = maxlvl;
                    }
                    else
                    {
                        speedLvl.text = "Level " + userSpeed.ToString("N0");
                        // The cost grows by 10 per level from a base of 20; for example level 3
                        // costs 20 + 30 = 50 coins.
                        int speedCost = 20 + (userSpeed * 10) ;
                        speedLvlcost.text = "Cost: " + speedCost.ToString() + " coins";
                    }

                    // The level is cached for EndOfDay.SaveMovementSpeed, which writes it back.
                    PlayerPrefs.SetInt("user_speed", userSpeed);
                }
                else
                {
                    Debug.Log("Deserialization failed. User is null.");
                    SceneManager.LoadScene(1);
                }
            })
            .Catch(error =>
            {
                Debug.Log("Failed to get Movement Speed: " + error + "\nReturning to Main Menu");
                SceneManager.LoadScene(0);
            });
    }

    private void GetStamina()
    {
        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Get(databaseURL + "/" + user_localId + "/Skills.json?auth=" + user_idToken)
            .Then(response =>
            {
                fsData data = fsJsonParser.Parse(response.Text);
                User usersData = null;
                serializer.TryDeserialize(data, ref usersData);

                if (usersData != null)
                {

                    int userStamina = int.Parse(usersData.stamina);

                    // Stamina uses the same cap of 20 as speed.
                    if (userStamina >= 20)
                    {
                        staminaLvl.text = "Level " + userStamina.ToString("N0") + "[MAX]";
                        staminaLvlcost.text = "Cost: ---";

                        Color maxlvl = new Color(1f, 1f, 1f);

                        staminaLvl.color = maxlvl;
                    }
                    else
                    {
                        staminaLvl.text = "Level " + userStamina.ToString("N0");
                        // Stamina starts 5 coins cheaper than speed; for example level 3 costs 15
                        // + 30 = 45 coins.
                        int staminaCost = 15 + (userStamina * 10) ;
                        staminaLvlcost.text = "Cost: " + staminaCost.ToString() + " coins";
                    }

                    // The level is cached for EndOfDay.SaveStamina.
                    PlayerPrefs.SetInt("user_stamina", userStamina);
                }
                else
                {
                    Debug.Log("Deserialization failed. User is null.");
                    SceneManager.LoadScene(1);
                }
            })
            .Catch(error =>
            {
                // Stamina errors, like the other Skills errors, return the player to scene 0.
                Debug.Log("Failed to get Movement Speed: " + error + "\nReturning to Main Menu");
                SceneManager.LoadScene(0);
            });
    }

    private void GetDash()
    {
        string user_localId = PlayerPrefs.GetString("user_localId");
        string user_idToken = PlayerPrefs.GetString("user_idToken");

        RestClient.Get(databaseURL + "/" + user_localId + "/Skills.json?auth=" + user_idToken)
            .Then(response =>
            {
                fsData data = fsJsonParser.Parse(response.Text);
                User usersData = null;
                serializer.TryDeserialize(data, ref usersData);

                if (usersData != null)
                {
                    // Dash is stored as a string flag and cached unchanged for EndOfDay.SaveDash.
                    string userDash = usersData.dash;
                    PlayerPrefs.SetString("user_dash", userDash);

                    // Only the exact string "True" marks dash as unlocked; any other value leaves
                    // the dash labels as they were.
                    if (userDash == "True")
                    {
                        Color maxlvl = new Color(1f, 1f, 1f);

                        dashLvl.color = maxlvl;

                        dashLvl.text = "Unlocked";
                        dashLvlcost.text = "Cost: ---";
                    }
                }
                else
                {
                    Debug.Log("Deserialization failed. User is null.");
                    SceneManager.LoadScene(1);
                }
            })
            .Catch(error =>
            {
                Debug.Log("Failed to get Dash: " + error + "\nReturning to Main Menu");
                SceneManager.LoadScene(0);
            });
    }


    /// <summary>
    /// This is not called within this class. It applies the quality index saved in PlayerPrefs to
    /// both the dropdown and QualitySettings.
    /// </summary>
    public void GetQuality ()
    {
        int qualityChecker = PlayerPrefs.GetInt("user_quality");

        qualityDropdown.value = qualityChecker;

        // Only 0, 1 and 2 reach QualitySettings; any other stored value is passed to the dropdown
        // but leaves the quality level unchanged.
        if (qualityChecker == 0)
        {
            QualitySettings.SetQualityLevel(0);
        }
        else if (qualityChecker == 1)
        {
            QualitySettings.SetQualityLevel(1);
        }
        else if (qualityChecker == 2)
        {
            QualitySettings.SetQualityLevel(2);
        }
    }
}
