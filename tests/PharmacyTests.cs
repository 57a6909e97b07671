// The pharmacy's jobs, through the example's scene 1, and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>
/// With using static Game, the helpers Text, Shown, Get, Any and At are called bare. Each test
/// starts from a newly signed-up player who enters through the menu.
/// </summary>
public class PharmacyTests
{
    [Fact]
    public void TheStatsShowTheStoredValuesAndTheChosenCharacter()
    {
        Game game = new Game();
        string name = game.Enter(3);
        game.Until(() => Text("StaminaLevel") != "Level");
        // These are the starting stats of a new player: 500 coins, level 1 skills with their
        // costs, and dash still locked.
        Assert.Equal(new[] { "Day #1", "Username: " + name, "500", "0", "Level 1", "Cost: 30 coins", "Level 1", "Cost: 25 coins", "Locked" },
            new[] { "DayLabel", "NameLabel", "Coins", "Reputation", "SpeedLevel", "SpeedCost", "StaminaLevel", "StaminaCost", "DashLevel" }.Select(Text));
        // Card 3 leaves David as the only visible skin.
        Assert.Equal(new[] { "David" }, MainMenu.Skins.Where(Shown));
        // The quality pref is changed after the scene loaded, so opening settings must read it
        // again to show 2.
        PlayerPrefs.SetInt("user_quality", 2);
        game.Do("click SettingsButton");
        Assert.Equal((2, 2), (Get<TMP_Dropdown>("QualityDropdown").value, QualitySettings.GetQualityLevel()));
    }

    [Fact]
    public void MissingStatsReloadThePharmacyAndARequestErrorGoesToTheMenu()
    {
        Game game = new Game();
        game.Enter();
        // Setting Items to null removes the stats. The reload then logs a deserialization failure
        // and stays in scene 1.
        game.Db("", "{\"Items\":null}");
        game.Reload();
        game.Until(() => game.Log.Contains("Deserialization failed. User is null."));
        Assert.Equal(1, Engine.loadedScene);
        // A token the server never issued makes the stats request fail, which sends the player
        // back to scene 0.
        PlayerPrefs.SetString("user_idToken", "never-issued");
        game.Reload();
        game.Until(() => Engine.loadedScene == 0);
        Assert.Contains("Failed to get Coins", game.Log);
    }

    [Fact]
    public void TheCountdownHoldsThePlayerFromFiveToOne()
    {
        Game game = new Game();
        game.Enter();
        List<string> shown = new List<string>();
        // W is held through the whole countdown, yet z must stay 0 on every frame the panel shows.
        Engine.SetKey(KeyCode.W, true);
        while (Shown("CountdownPanel"))
        {
            shown.Add(Text("CountdownTime"));
            Assert.Equal(0f, At("Player").z);
            game.Host.Frame();
        }
        game.Do("hold W 0.1");
        Assert.True(At("Player").z > 1f);
        // Distinct keeps the first appearance of each label in order, so this reads the countdown
        // 5 down to 1.
        Assert.Equal(new[] { "5", "4", "3", "2", "1" }, shown.Distinct().Take(5));
    }

    /// <summary>
    /// Game.Ready waits for the stats to load and then runs five seconds of frames, so the player
    /// can move on return.
    /// </summary>
    private static Game Ready()
    {
        Game game = new Game();
        game.Enter();
        game.Ready();
        return game;
    }

    /// <summary>A player at the counter who has pressed E at a customer who came.</summary>
    private static Game AtTheCustomer()
    {
        Game game = Ready();
        WaitForACustomer(game);
        // Half a second backwards brings the player from the spawn point into the customer
        // prompt's range.
        game.Do("hold S 0.5");
        Assert.Equal("Press E to interact with Customer", Text("CustomerPromptText"));
        game.Do("press E");
        return game;
    }

    private static void WaitForACustomer(Game game)
    {
        // A customer counts as arrived within 0.55 of CounterPoint. The same test is reused after
        // each departure.
        game.Until(() => Shown("Customer(Clone)") && Vector3.Distance(At("Customer(Clone)"), At("CounterPoint")) < 0.55f);
    }

    [Fact]
    public void WalkingMovesUntilSomethingIsInTheWayAndSpendsStamina()
    {
        Game game = Ready();
        game.Do("hold W 0.2");
        Assert.True(Get<Animator>("Player").GetBool("IsWalking"));
        game.Do("hold W 0.3");
        // Half a second of W moves the player 5 to 5.4 along z. That is the normal pace against
        // which the slowed pace below is measured.
        Assert.InRange(At("Player").z, 5f, 5.4f);
        Assert.Contains("[sound] Walking", game.Log);
        Assert.InRange(Get<Image>("StaminaBar").fillAmount, 0.9f, 0.99f);
        // While moving, the vignette is stronger than 0.1 and the camera noise amplitude is above
        // 1.
        Assert.True(Get<Volume>("GlobalVolume").profile.TryGet(out Vignette vignette) && vignette.intensity.value > 0.1f);
        Assert.True(Get<CinemachineBasicMultiChannelPerlin>("VirtualCamera").m_AmplitudeGain > 1f);
        game.Do("hold W+A 0.3");
        // Diagonal walking passes the counter at 2.6 or more from it, which shows the counter
        // blocks the player instead of being walked through.
        Assert.True(At("Player").x < -2f && Vector3.Distance(At("Player"), At("Medicine Counter")) >= 2.6f);
        // With no key held on the next frame, the walking animation is off.
        game.Host.Frame();
        Assert.False(Get<Animator>("Player").GetBool("IsWalking"));
    }

    [Fact]
    public void AtAFifthOfTheStaminaThePlayerSlowsAndTheBarWarnsUntilItRecharges()
    {
        Game game = Ready();
        // 42 rounds of 0.4 seconds left and 0.4 right walk 33.6 seconds while ending near the
        // start. That drains the stamina to a fifth.
        for (int i = 0; i < 42; i++)
        {
            game.Do("hold A 0.4", "hold D 0.4");
        }
        Assert.Equal(Color.red, Get<Image>("StaminaBar").color);
        // Sixty frames catch RestPanel both shown and hidden, which shows it blinks.
        bool[] blinks = Enumerable.Range(0, 60).Select(i => { game.Host.Frame(); return Shown("RestPanel"); }).ToArray();
        Assert.Contains(true, blinks);
        Assert.Contains(false, blinks);
        float x = At("Player").x;
        game.Do("hold A 0.1");
        // A tenth of a second now moves 0.5 to 0.7, against about 1 at the normal pace (5 to 5.4
        // in 0.5 seconds).
        Assert.InRange(x - At("Player").x, 0.5f, 0.7f);
        // Six seconds of rest turn the bar green again, hide RestPanel and refill the bar past a
        // quarter.
        game.Host.Frames(6f);
        Assert.Equal(Color.green, Get<Image>("StaminaBar").color);
        Assert.False(Shown("RestPanel"));
        Assert.True(Get<Image>("StaminaBar").fillAmount > 0.25f);
    }

    [Fact]
    public void ShiftRunsFasterOnceDashIsUnlocked()
    {
        Game game = new Game();
        game.Enter();
        // Dash is unlocked on the server, and the reload makes the pharmacy read it.
        game.Db("/Skills", "{\"dash\":\"True\"}");
        game.Reload();
        game.Ready();
        game.Do("hold A 0.1");
        float walked = -At("Player").x;
        game.Do("hold LeftShift+A 0.1");
        // Both moves last 0.1 seconds. The run must cover more than 1.5 times the walk.
        Assert.True(-At("Player").x - walked > walked * 1.5f);
        Assert.True(Get<Animator>("Player").GetBool("IsRunning"));
    }

    [Fact]
    public void TheCounterAheadIsHighlightedAndHandsOverItsMedicine()
    {
        Game game = Ready();
        game.Do("hold W 0.5");
        Assert.True(Shown("Medicine Counter Selected") && !Shown("Vitamin Counter Selected"));
        // The second press still leaves exactly one box, held at HoldPoint.
        game.Do("press E", "press E");
        Assert.Equal("HoldPoint", Any("Paracetamol Box(Clone)").transform.parent.name);
        Assert.Single(Engine.sceneObjects, g => g.name == "Paracetamol Box(Clone)");
    }

    [Fact]
    public void TheOfficeDeskPromptsAndOpensTheOfficePanel()
    {
        Game game = Ready();
        game.Do("hold A 0.5");
        Assert.Equal("Press E to interact with Office Desk", Text("OfficePromptText"));
        Assert.True(Shown("OfficePrompt"));
        game.Do("press E");
        Assert.True(Shown("OfficePanel") && !Shown("OfficePrompt"));
        Assert.EndsWith("[sound] Click\n", game.Log.Replace("\r", ""));
        game.Do("click CloseOffice");
        Assert.False(Shown("OfficePanel"));
        // ExitOffice closes the panel just as CloseOffice does.
        game.Do("press E", "click ExitOffice");
        Assert.False(Shown("OfficePanel"));
    }

    [Fact]
    public void UpgradesCostCoinsAndRaiseTheLevels()
    {
        Game game = Ready();
        game.Do("hold A 0.5", "press E", "click UpgradeSpeed", "click UpgradeStamina", "click UpgradeDash");
        // 500 − 30 − 25 leaves 445, and 245 remains, so the dash unlock cost 200. Level 2 speed
        // now costs 40 and level 2 stamina 35.
        Assert.Equal(new[] { "245", "Level 2", "Cost: 40 coins", "Level 2", "Cost: 35 coins", "Unlocked", "Cost: ---" },
            new[] { "Coins", "SpeedLevel", "SpeedCost", "StaminaLevel", "StaminaCost", "DashLevel", "DashCost" }.Select(Text));
        Assert.Equal((2, 2, "True"), (PlayerPrefs.GetInt("user_speed"), PlayerPrefs.GetInt("user_stamina"), PlayerPrefs.GetString("user_dash")));
        Assert.InRange(Get<Image>("StaminaBar").fillAmount, 0.8f, 0.92f);
        game.Host.Frames(10f);
        game.Do("click RewindTime");
        game.Host.Frame();
        // Ten seconds later, rewinding takes 200 more coins (245 → 45) and sets the clock to 3:00.
        Assert.Equal(("45", "3:00"), (Text("Coins"), Text("Clock")));
        Assert.Equal(4, game.Log.Split('\n').Count(line => line.Trim() == "[sound] LvlUpgrade"));
    }

    [Fact]
    public void UpgradesStopAtTheMaximumAtTooFewCoinsAndAtADashOwned()
    {
        Game game = new Game();
        game.Enter();
        game.Db("/Skills", "{\"speed\":\"19\",\"stamina\":\"19\"}");
        game.Reload();
        game.Ready();
        // Speed level 19 costs 210. Buying it leaves 500 − 210 = 290 and reaches the maximum level
        // 20.
        Assert.Equal("Cost: 210 coins", Text("SpeedCost"));
        game.Do("hold A 0.5", "press E", "click UpgradeSpeed");
        Assert.Equal(("290", "Level 20[MAX]", "Cost: ---"), (Text("Coins"), Text("SpeedLevel"), Text("SpeedCost")));
        game.Do("click UpgradeSpeed", "click UpgradeDash", "click UpgradeDash", "click UpgradeStamina", "click RewindTime");
        // The dash takes 200 of the 290 coins, leaving 90. The four LvlNotUpgrade sounds come from
        // the second speed click, the second dash click, stamina and rewind.
        Assert.Equal(("90", "Level 19", "Once a Day"), (Text("Coins"), Text("StaminaLevel"), Text("RewindLevel")));
        Assert.Equal(4, game.Log.Split('\n').Count(line => line.Trim() == "[sound] LvlNotUpgrade"));
    }

    [Fact]
    public void ACustomerComesToTheCounterAndTellsTheirRequest()
    {
        Game game = AtTheCustomer();
        Assert.True(Shown("CustomerPanel") && !Shown("CustomerPrompt"));
        Assert.Contains("[sound] Chat", game.Log);
        Assert.NotEqual("", Text("DialogueText"));
    }

    [Fact]
    public void APrescriptionShowsItsDetailsAndARejectSendsTheCustomerAway()
    {
        Game game = AtTheCustomer();
        // The dialogue shown is looked up by its text in the player's CustomerPrescription list.
        // Its details are then compared with the panel.
        DialogueData dialogue = Get<CustomerPrescription>("Player").dialogueDataList.Single(d => d.dialogueText == Text("DialogueText"));
        Assert.Equal((dialogue.prescriptionDetails, dialogue.rxLabel, dialogue.image.sprite), (Text("PrescriptionText"), Text("RxLabel"), Get<Image>("PrescriptionCheck").sprite));
        // The prescription button shows unless the label says none is needed.
        Assert.Equal(dialogue.rxLabel != "No Prescription Needed", Shown("ShowPrescription"));
        game.Host.Frames(10f);
        Assert.Equal("49", Text("OrderTimer"));
        game.Do("click RejectOrder");
        // A rejected customer is within 2 of ExitPoint after 4.9 seconds and gone after 5.1.
        game.Host.Frames(4.9f);
        Assert.True(Vector3.Distance(At("Customer(Clone)"), At("ExitPoint")) < 2f);
        game.Host.Frames(0.2f);
        Assert.Null(Any("Customer(Clone)"));
        game.Do("click CloseCustomer");
        Assert.False(Shown("CustomerPanel"));
        WaitForACustomer(game);
    }

    [Fact]
    public void PrescriptionsNeverRepeatUntilAllAreShownAndOneAtATime()
    {
        Game game = AtTheCustomer();
        List<string> seen = new List<string> { Text("DialogueText") };
        game.Do("press E");
        // Pressing E again while an order is open only logs that the order is in progress.
        Assert.Contains("Order is already in progress!", game.Log);
        for (int i = 0; i < 4; i++)
        {
            game.Do("click RejectOrder", "click CloseCustomer");
            game.Host.Frames(5.1f);
            WaitForACustomer(game);
            game.Do("press E");
            seen.Add(Text("DialogueText"));
        }
        // Five texts are collected, so a distinct count of four means exactly one of them repeats.
        Assert.Equal(4, seen.Distinct().Count());
        Assert.Contains("All dialogues have been shown!", game.Log);
    }

    [Fact]
    public void TheOrderTimerRejectsAtZero()
    {
        Game game = AtTheCustomer();
        game.Host.Frames(59.5f);
        // At 59.5 seconds the timer reads 0 and the customer still waits at the counter.
        Assert.Equal("0", Text("OrderTimer"));
        Assert.True(Vector3.Distance(At("Customer(Clone)"), At("CounterPoint")) < 0.55f);
        game.Host.Frames(1f);
        // A second later the timer is back at 60 and the customer is leaving. They are gone within
        // five more seconds.
        Assert.Equal("60", Text("OrderTimer"));
        game.Host.Frames(5f);
        Assert.Null(Any("Customer(Clone)"));
    }

    [Fact]
    public void TheShopSellsAnItemForTenCoinsIntoTheInventory()
    {
        Game game = Ready();
        game.Do("hold D 0.5");
        Assert.Equal("Press E to interact with Shop", Text("ShopPromptText"));
        // "wait 0.1" lets the shop panel open before the item is bought. The item costs 10 coins
        // (500 → 490).
        game.Do("press E", "wait 0.1", "rightclick Buy Paracetamol");
        Assert.Equal("490", Text("Coins"));
        Assert.Contains("[sound] Buy", game.Log);
        Assert.Equal(("Paracetamol", 1), (Get<ItemSlot>("Slot1").itemName, Get<ItemSlot>("Slot1").quantity));
    }

    [Fact]
    public void TheShopStacksUpToTheMaximumAndRefusesAFullInventoryOrTooFewCoins()
    {
        Game game = Ready();
        game.Do("hold D 0.5", "press E", "wait 0.1");
        // Thirteen purchases fill the first four slots to 3 each, with no refusal. The fourteenth
        // is refused with InventoryFull shown, and the coins stay at 500 − 130 = 370.
        game.Do(Enumerable.Repeat("rightclick Buy Paracetamol", 13).ToArray());
        Assert.All(Enumerable.Range(1, 4), i => Assert.Equal(3, Get<ItemSlot>("Slot" + i).quantity));
        Assert.DoesNotContain("[sound] NotBuy", game.Log);
        game.Do("rightclick Buy Paracetamol");
        Assert.Equal("370", Text("Coins"));
        Assert.True(Shown("InventoryFull"));
        Assert.EndsWith("[sound] NotBuy\n", game.Log.Replace("\r", ""));

        // After the server's coins are changed and the day reloaded, the pharmacy shows 5 coins.
        // That is too few for Vitamin C, so the refusal is logged and heard.
        game.Db("/Items", "{\"coins\":\"-495\"}");
        game.Reload();
        game.Ready();
        game.Do("hold D 0.5", "press E", "wait 0.1", "rightclick Buy Vitamin C");
        Assert.Equal("5", Text("Coins"));
        Assert.Contains("Not enough coins!", game.Log);
        Assert.EndsWith("[sound] NotBuy\n", game.Log.Replace("\r", ""));
    }

    [Fact]
    public void TheInventoryStacksShowsTheSelectedItemAndDropsItToEmpty()
    {
        Game game = Ready();
        // Two Paracetamol and one Vitamin C are bought, and then the walk leads to the storage
        // prompt.
        game.Do("hold D 0.5", "press E", "wait 0.1", "rightclick Buy Paracetamol", "rightclick Buy Paracetamol", "rightclick Buy Vitamin C", "click CloseShop", "hold A 0.43", "hold S+A 0.8");
        Assert.Equal("Press E to interact with Inventory", Text("StoragePromptText"));
        game.Do("press E", "click Slot1");
        // The same item stacks in Slot1, while a different item takes Slot2.
        Assert.Equal(new[] { "2", "1", "Paracetamol", "Eases pain and brings down a fever." }, new[] { "Slot1 Quantity", "Slot2 Quantity", "InventoryItemName", "InventoryItemDescription" }.Select(Text));
        Assert.Equal(("Paracetamol", "Vitamin C"), (Get<Image>("InventoryItemImage").sprite.name, Get<Image>("Slot2 Image").sprite.name));
        Assert.True(Shown("DropButton") && Shown("Slot1 Selected"));
        game.Do("click DropButton");
        Assert.Equal("1", Text("Slot1 Quantity"));
        game.Do("click DropButton");
        // Dropping the last unit empties the slot, clears the description and hides the drop
        // button.
        Assert.Equal(("Empty", "", false), (Get<Image>("Slot1 Image").sprite.name, Text("InventoryItemName"), Shown("DropButton")));
        game.Do("click CloseInventory");
        Assert.False(Shown("Inventory"));
    }

    [Fact]
    public void TheDayEndsOnTheClockAndNextDayOpensTheNextOne()
    {
        Game game = Ready();
        int left = Seconds(Text("Clock"));
        // Frames stop 1.5 seconds before the clock should end and then run 1.6 more, which places
        // the end of the day inside that window.
        game.Host.Frames(left - 1.5f);
        Assert.False(Shown("EndOfDayPanel"));
        game.Host.Frames(1.6f);
        Assert.True(Shown("EndOfDayPanel"));
        Assert.Equal("0:00", Text("Clock"));
        game.Do("click NextDay");
        Assert.True(Get<Animator>("Fade").GetBool("FadeOutGame"));
        game.Until(() => Text("DayLabel") == "Day #2");
        // After 180 seconds the second day has ended too. Restart replays day 2 from a fresh
        // clock, and Home later returns to scene 0.
        game.Host.Frames(180f);
        game.Do("click Restart");
        game.Until(() => Text("Clock") == "2:59" && Text("DayLabel") == "Day #2");
        game.Host.Frames(180f);
        game.Do("click Home");
        game.Until(() => Engine.loadedScene == 0);
    }

    [Fact]
    public void NextDaySavesTheDaysProgress()
    {
        Game game = new Game();
        game.Enter();
        // Reputation 7 is patched in so the saved value can be told apart from the starting 0.
        game.Db("/Items", "{\"reputation\":\"7\"}");
        game.Reload();
        game.Ready();
        game.Do("hold A 0.5", "press E", "click UpgradeSpeed", "click UpgradeStamina", "click UpgradeDash", "click ExitOffice");
        game.Host.Frames(175f);
        game.Do("click NextDay");
        // Stamina Updated! is awaited first, then all six save lines are checked, together with
        // the values read back from the server.
        game.Until(() => game.Log.Contains("Stamina Updated!"));
        Assert.All(new[] { "Coins", "Reputation", "Speed", "Dash", "Day", "Stamina" }, save => Assert.Contains(save + " Updated!", game.Log));
        Assert.Equal(new[] { "245", "7" }, new[] { "coins", "reputation" }.Select(key => (string)game.Db("/Items")[key]));
        Assert.Equal(new[] { "2", "True", "2" }, new[] { "speed", "dash", "stamina" }.Select(key => (string)game.Db("/Skills")[key]));
        Assert.Equal("2", (string)game.Db()["day"]);
    }

    [Fact]
    public void RewindGivesBackAMinuteSoTheDayEndsLater()
    {
        Game game = Ready();
        game.Host.Frames(100f);
        int before = Seconds(Text("Clock"));
        game.Do("hold A 0.5", "press E", "click RewindTime");
        game.Host.Frame();
        int left = Seconds(Text("Clock"));
        // The range allows for frame rounding around the 60 seconds given back.
        Assert.InRange(left - before, 59, 60);
        game.Host.Frames(left - 1.5f);
        Assert.False(Shown("EndOfDayPanel"));
        game.Host.Frames(1.6f);
        Assert.True(Shown("EndOfDayPanel"));
    }

    private static int Seconds(string clock)
    {
        // Minutes times 60 plus seconds, so "2:59" gives 179.
        return int.Parse(clock.Split(':')[0]) * 60 + int.Parse(clock.Split(':')[1]);
    }
}
