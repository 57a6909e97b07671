using System.Text.RegularExpressions;
using FullSerializer;
using UnityEngine;
using TMPro;

/// <summary>
/// Upgrade desk panel. The coin balance exists only as the text of the coins label, read back with
/// commas stripped and rewritten with "N0". Upgrade levels persist in PlayerPrefs.
/// </summary>
public class DeskUpgrades : MonoBehaviour
{
    public GameObject OfficePanel;  

    [SerializeField] private TMP_Text coins;
    [SerializeField] private TMP_Text speedLvl;
    [SerializeField] private TMP_Text speedLvlcost;
    [SerializeField] private TMP_Text dashLvl;
    [SerializeField] private TMP_Text dashLvlcost;
    [SerializeField] private TMP_Text RewindLvl;
    [SerializeField] private TMP_Text RewindLvlcost;
    [SerializeField] private TMP_Text staminaLvl;
    [SerializeField] private TMP_Text staminaLvlcost;

    private TimeController timeController;
    private Player player;
    private AudioManager audioManager;

    

    private void Awake()
    {
        // Needs an object tagged "Audio" that has an AudioManager. Without it the lookup is null
        // and this line throws.
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
    }

    public void ExitPanel()
    {
        OfficePanel.SetActive(false);
    }

    public void ClickUpgradeMovementSpeed()
    {
        UpgradeMovementSpeed();
    }

    public void ClickUpgradeDash()
    {
        UpgradeDash();
    }

    public void ClickRewindTime()
    {
        RewindTime();
    }

    public void ClickUpgradeStamina()
    {
        UpgradeStamina();
    }

    private void UpgradeMovementSpeed()
    {
        // The label is written with "N0", so its separators are stripped before parsing. For
        // example, "1,250" becomes 1250.
        int currentCoins = int.Parse(Regex.Replace(coins.text, ",", ""));
        int speedLevel = PlayerPrefs.GetInt("user_speed");
        // Cost rises by 10 per level: level 0 costs 20, level 5 costs 70, level 19 costs 210.
        int upgradeCost = 20 + (speedLevel * 10);
        // The cap is 20, so only levels 0 to 19 can be bought.
        if (currentCoins >= upgradeCost && speedLevel < 20)
        {
            // speedLevel still holds the level before this purchase from here on.
            PlayerPrefs.SetInt("user_speed", speedLevel + 1);  


            currentCoins -= upgradeCost;  
            coins.text = currentCoins.ToString("N0");

            // The pre-purchase level is 19 here, so the new level is 20 and the label switches to
            // the max state.
            if (speedLevel >= 19)
            {
                speedLvl.text = "Level " + (speedLevel + 1).ToString() + "[MAX]";
                speedLvlcost.text = "Cost: ---";

                if (speedLevel == 19)
                {
                    audioManager.PlayUpgradeSound(audioManager.LvlUpgrade);
                } else {
                    audioManager.PlayNotUpgradeSound(audioManager.LvlNotUpgrade);
                }

                
                // White
                float redValue = 1f; // Normalize to 0-1
                float greenValue = 1f; // Normalize to 0-1
                float blueValue = 1f; // Normalize to 0-1
            
                // Create the color using the normalized RGB values
                Color targetColor = new Color(redValue, greenValue, blueValue);

                // Assuming you have a UI Text component to display the color
                speedLvl.color = targetColor;
            } else {
                speedLvl.text = "Level " + (speedLevel + 1).ToString();
                // Shows the next level's price. Going from 4 to 5 costs 60, so 70 is shown.
                speedLvlcost.text = "Cost: " + (upgradeCost + 10).ToString() + " coins";


                // Default yellow
                float redValue = 240f / 255f; // Normalize to 0-1
                float greenValue = 234f / 255f; // Normalize to 0-1
                float blueValue = 101f / 255f; // Normalize to 0-1
            
                // Create the color using the normalized RGB values
                Color targetColor = new Color(redValue, greenValue, blueValue);

                // Assuming you have a UI Text component to display the color
                speedLvl.color = targetColor;
                audioManager.PlayUpgradeSound(audioManager.LvlUpgrade);
            }

            

            // Logs the level before the upgrade.
            Debug.Log("Speed upgraded: " + speedLevel);


            
        } else {
            // Reached both when coins are short and when the cap is hit.
            Debug.Log("Not enough coins");

            Debug.Log("Speed not upgraded: " + speedLevel);
            audioManager.PlayNotUpgradeSound(audioManager.LvlNotUpgrade);
        }
    }

/// <summary>
/// Same scheme as speed but with base 15: level 0 costs 15, level 19 costs 205, capped at 20.
/// </summary>
private void UpgradeStamina()
{
    // Get current coins and stamina level
    int currentCoins = int.Parse(Regex.Replace(coins.text, ",", ""));
    // A missing key reads as 0, so a new player starts at level 0.
    int staminaLevel = PlayerPrefs.GetInt("user_stamina");

    // Define the upgrade cost
    int upgradeCost = 15 + (staminaLevel * 10);

    // Check if the player has enough coins and hasn't reached max level
    if (currentCoins >= upgradeCost && staminaLevel < 20)
    {
        // Save new stamina level
        PlayerPrefs.SetInt("user_stamina", staminaLevel + 1);

        // Deduct cost from coins
        currentCoins -= upgradeCost;
        coins.text = currentCoins.ToString("N0");

        // Update stamina UI and cost display
        if (staminaLevel >= 19)
        {
            staminaLvl.text = "Level " + (staminaLevel + 1).ToString() + "[MAX]";
            staminaLvlcost.text = "Cost: ---";

            // Play upgrade or fail sound
            if (staminaLevel == 19)
            {
                audioManager.PlayUpgradeSound(audioManager.LvlUpgrade);
            }
            else
            {
                audioManager.PlayNotUpgradeSound(audioManager.LvlNotUpgrade);
            }

            // Set color for max level
            float redValue = 1f;
            float greenValue = 1f;
            float blueValue = 1f;
            Color targetColor = new Color(redValue, greenValue, blueValue);
            staminaLvl.color = targetColor;
        }
        else
        {
            staminaLvl.text = "Level " + (staminaLevel + 1).ToString();
            staminaLvlcost.text = "Cost: " + (upgradeCost + 10).ToString() + " coins";

            // Set color to indicate success
            float redValue = 240f / 255f;
            float greenValue = 234f / 255f;
            float blueValue = 101f / 255f;
            Color targetColor = new Color(redValue, greenValue, blueValue);
            staminaLvl.color = targetColor;

            // Play upgrade sound
            audioManager.PlayUpgradeSound(audioManager.LvlUpgrade);
        }

        // Debug log for successful upgrade
        Debug.Log("Stamina upgraded: " + staminaLevel);

        // Find and update the Player
        player = FindObjectOfType<Player>();
        // Runs only after the new level is saved and coins are deducted.
        if (player == null)
        {
            Debug.LogError("Player is not assigned!");
        }
        else
        {
            player.UpdateStamina(); // Call the method to update stamina
        }
    }
    else
    {
        // Log failure due to insufficient coins
        Debug.Log("Not enough coins");
        Debug.Log("Stamina not upgraded: " + staminaLevel);

        // Play failure sound
        audioManager.PlayNotUpgradeSound(audioManager.LvlNotUpgrade);
    }
}


    private void UpgradeDash()
    {
        // Dash is a one-time unlock stored as the string "True" or "False". Only an exact "False"
        // allows the purchase.
        string checkDash = PlayerPrefs.GetString("user_dash");

        int currentCoins = int.Parse(Regex.Replace(coins.text, ",", ""));
        // Flat price of 200 coins, no levels.
        if (checkDash == "False" && currentCoins >= 200)
        {
            currentCoins -= 200;  
            coins.text = currentCoins.ToString("N0");
            PlayerPrefs.SetString("user_dash", "True");
            dashLvl.text = "Unlocked";
            dashLvlcost.text = "Cost: ---";
            audioManager.PlayUpgradeSound(audioManager.LvlUpgrade);

            // White
            float redValue = 1f; // Normalize to 0-1
            float greenValue = 1f; // Normalize to 0-1
            float blueValue = 1f; // Normalize to 0-1
        
            // Create the color using the normalized RGB values
            Color targetColor = new Color(redValue, greenValue, blueValue);

            // Assuming you have a UI Text component to display the color
            dashLvl.color = targetColor;
            
        } else {
            audioManager.PlayNotUpgradeSound(audioManager.LvlNotUpgrade);

            // White
            float redValue = 1f; // Normalize to 0-1
            float greenValue = 1f; // Normalize to 0-1
            float blueValue = 1f; // Normalize to 0-1
        
            // Create the color using the normalized RGB values
            Color targetColor = new Color(redValue, greenValue, blueValue);

            // Assuming you have a UI Text component to display the color
            dashLvl.color = targetColor;
            return;
        }
    }

    private void RewindTime()
    {
        int currentCoins = int.Parse(Regex.Replace(coins.text, ",", ""));
        
        // Availability is judged from the label text "Once a Day", not from PlayerPrefs.
        if(currentCoins >= 200 && RewindLvl.text == "Once a Day")
        {
            currentCoins -= 200;  
            coins.text = currentCoins.ToString("N0");

            timeController = FindObjectOfType<TimeController>();

            if (timeController == null)
            {
                Debug.LogError("TimeController is not assigned!");
                return;
            } else 
            {
                audioManager.PlayUpgradeSound(audioManager.LvlUpgrade);
                RewindLvlcost.text = "Cost: ---";
                timeController.ReverseTime(); // Call the method
            }

            // White
            float redValue = 1f; // Normalize to 0-1
            float greenValue = 1f; // Normalize to 0-1
            float blueValue = 1f; // Normalize to 0-1
        
            // Create the color using the normalized RGB values
            Color targetColor = new Color(redValue, greenValue, blueValue);

            // Assuming you have a UI Text component to display the color
            RewindLvl.color = targetColor;
            
        } else {
            audioManager.PlayNotUpgradeSound(audioManager.LvlNotUpgrade);
            // White
            float redValue = 1f; // Normalize to 0-1
            float greenValue = 1f; // Normalize to 0-1
            float blueValue = 1f; // Normalize to 0-1
        
            // Create the color using the normalized RGB values
            Color targetColor = new Color(redValue, greenValue, blueValue);

            // Assuming you have a UI Text component to display the color
            RewindLvl.color = targetColor;
            return;
        }
    }

    private string AuthKey = "YOUR_FIREBASE_API_KEY";
    private string databaseURL = "https://game-database.example";


    /// <summary>
    /// Static, so one serializer is shared by every instance.
    /// </summary>
    public static fsSerializer serializer = new fsSerializer();
}
