// Scene 1, the day at the pharmacy, as its scene file would hold it. The player starts at the
// middle of the floor: the medicine counters lie ahead (W), the office desk to the left (A), the
// shop shelf to the right (D), the customers' place at the counter behind (S) and the storage
// shelf behind on the left (S and A together).
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Builds scene 1 as one long wiring pass: the HUD and panels come first, the Player and its
/// interaction components are then given those panels, and the solid objects, counters and customer
/// spawner are placed last.
/// </summary>
public static class Pharmacy
{
    /// <summary>
    /// Solid objects sit on these layers, and each interaction component gets the single-bit mask 1
    /// &lt;&lt; layer; CounterLayer 9 gives mask 512. The walls use layer 0, which none of these
    /// masks include.
    /// </summary>
    public const int CustomerLayer = 8;
    public const int CounterLayer = 9;
    public const int OfficeLayer = 10;
    public const int ShopLayer = 11;
    public const int StorageLayer = 12;

    public static void Build()
    {
        Kit.Audio();
        GameObject canvas = Kit.Make("Canvas");
        // The settings panel is passed to Player below under the field name "MainMenuPanel".
        GameObject settingsPanel = Kit.Settings(canvas, out MenuButton menu, out TMP_Dropdown quality, out Button settings);

        GameObject hud = Kit.Make("HUD", canvas);
        TMP_Text day = Kit.Text("DayLabel", hud, "Day #");
        TMP_Text name = Kit.Text("NameLabel", hud, "Username: ");
        TMP_Text coins = Kit.Text("Coins", hud, "0");
        TMP_Text reputation = Kit.Text("Reputation", hud, "0");
        TMP_Text clock = Kit.Text("Clock", hud);
        Image staminaBar = Kit.Image("StaminaBar", hud, "Bar");
        // The bar starts green, so Show prints " color=green" on it.
        staminaBar.color = Color.green;
        GameObject rest = Kit.Make("RestPanel", hud, false);
        Kit.Text("RestText", rest, "You're out of breath! Take a rest.");
        GameObject countdown = Kit.Make("CountdownPanel", canvas);
        // The countdown panel starts active with its text at "5".
        Kit.Add<CountdownTimer>(countdown, "CountdownPanel", countdown, "CountdownTime", Kit.Text("CountdownTime", countdown, "5"));

        GameObject office = Kit.Make("OfficePanel", canvas, false);
        TMP_Text speedLevel = Kit.Text("SpeedLevel", office, "Level");
        TMP_Text speedCost = Kit.Text("SpeedCost", office, "Cost:");
        TMP_Text staminaLevel = Kit.Text("StaminaLevel", office, "Level");
        TMP_Text staminaCost = Kit.Text("StaminaCost", office, "Cost:");
        TMP_Text dashLevel = Kit.Text("DashLevel", office, "Locked");
        TMP_Text dashCost = Kit.Text("DashCost", office, "Cost: 200 coins");
        TMP_Text rewindLevel = Kit.Text("RewindLevel", office, "Once a Day");
        TMP_Text rewindCost = Kit.Text("RewindCost", office, "Cost: 200 coins");
        // DeskUpgrades sits on the HUD object. The same level and cost labels are also given to
        // DisplayUsername, so both components write to the same texts.
        DeskUpgrades desk = Kit.Add<DeskUpgrades>(hud, "OfficePanel", office, "coins", coins, "speedLvl", speedLevel, "speedLvlcost", speedCost,
            "dashLvl", dashLevel, "dashLvlcost", dashCost, "RewindLvl", rewindLevel, "RewindLvlcost", rewindCost, "staminaLvl", staminaLevel, "staminaLvlcost", staminaCost);
        Kit.Button("UpgradeSpeed", office, desk.ClickUpgradeMovementSpeed);
        Kit.Button("UpgradeStamina", office, desk.ClickUpgradeStamina);
        Kit.Button("UpgradeDash", office, desk.ClickUpgradeDash);
        Kit.Button("RewindTime", office, desk.ClickRewindTime);
        Kit.Button("ExitOffice", office, desk.ExitPanel);

        GameObject player = Kit.Make("Player");
        // One child per skin is made under Player, in MainMenu.Skins order, and the array is
        // handed to DisplayUsername as "characters".
        GameObject[] characters = MainMenu.Skins.Select(skin => Kit.Make(skin, player)).ToArray();
        DisplayUsername display = Kit.Add<DisplayUsername>(hud, "playerDay", day, "playerName", name, "playerCoins", coins, "playerReps", reputation,
            "speedLvl", speedLevel, "speedLvlcost", speedCost, "dashLvl", dashLevel, "dashLvlcost", dashCost, "staminaLvl", staminaLevel,
            "staminaLvlcost", staminaCost, "qualityDropdown", quality, "characters", characters);
        // This listener is added after the OpenSettings listener that Kit.Settings gave the
        // button.
        settings.onClick.AddListener(display.GetQuality);

        GameObject customerPanel = Kit.Make("CustomerPanel", canvas, false);
        TMP_Text dialogue = Kit.Text("DialogueText", customerPanel);
        TMP_Text rx = Kit.Text("RxLabel", customerPanel);
        Button showPrescription = Kit.Button("ShowPrescription", customerPanel);
        Button reject = Kit.Button("RejectOrder", customerPanel);
        // CircularTimer gets the RejectOrder button, which the customer movement and the spawner's
        // removal are also wired to below.
        Kit.Add<CircularTimer>(customerPanel, "time", 60f, "max", 60f, "rejectOrder", reject,
            "timerText", Kit.Text("OrderTimer", customerPanel, "60"), "fill", Kit.Image("OrderTimerFill", customerPanel, "Ring"));
        GameObject prescriptionPanel = Kit.Make("PrescriptionPanel", canvas, false);
        TMP_Text prescriptionText = Kit.Text("PrescriptionText", prescriptionPanel);
        Image check = Kit.Image("PrescriptionCheck", prescriptionPanel);
        Kit.Button("ClosePrescription", prescriptionPanel, () => prescriptionPanel.SetActive(false));
        showPrescription.onClick.AddListener(() => prescriptionPanel.SetActive(true));
        // SeedDialogue is made inactive, so "click SeedDialogue" can't find it; the interaction
        // components are given it instead, and it calls ShowNextDialogue.
        Button seed = Kit.Button("SeedDialogue", canvas);
        seed.gameObject.SetActive(false);
        GameObject dialogueImages = Kit.Make("DialogueImages", canvas, false);
        // Four dialogues; the last has empty prescription details. Each check image sits under the
        // inactive DialogueImages object.
        List<DialogueData> dialogues = new List<DialogueData>
        {
            Dialogue(dialogueImages, "I have had a headache since this morning.", "Paracetamol 500 mg, one tablet every six hours", "Rx: Paracetamol"),
            Dialogue(dialogueImages, "My son has a dry cough that keeps him up.", "Dextromethorphan syrup, 10 ml at night", "Rx: Cough Syrup"),
            Dialogue(dialogueImages, "My allergies are back with the spring.", "Cetirizine 10 mg, once a day", "Rx: Cetirizine"),
            Dialogue(dialogueImages, "Just some vitamins for the winter, please.", "", "No Prescription Needed"),
        };

        GameObject shop = Kit.Make("ShopPanel", canvas, false);
        GameObject inventoryHolder = Kit.Make("InventoryPanel", canvas);
        GameObject inventory = Kit.Make("Inventory", inventoryHolder, false);
        // The "Inventory is full!" text starts inactive and is shared by every slot.
        TMP_Text full = Kit.Text("InventoryFull", canvas, "Inventory is full!", false);
        Sprite empty = Kit.Art("Empty");
        Image shopImage = Kit.Image("ShopItemImage", shop);
        TMP_Text shopName = Kit.Text("ShopItemName", shop);
        TMP_Text shopText = Kit.Text("ShopItemDescription", shop);
        // Each shop slot holds at most one item, has no drop button and shows the item's own
        // sprite; an Item component with the same name, sprite and description sits on the slot
        // object.
        foreach ((string item, string description) in new[] { ("Paracetamol", "Eases pain and brings down a fever."), ("Cough Syrup", "Calms a dry cough."), ("Vitamin C", "Keeps colds away.") })
        {
            Sprite sprite = Kit.Art(item);
            ItemSlot slot = Slot("Buy " + item, shop, 1, new Button[0], shopImage, shopName, shopText, shop, coins, full, empty, sprite);
            slot.itemName = item;
            slot.itemSprite = sprite;
            slot.itemDescription = description;
            Kit.Add<Item>(slot.gameObject, "itemName", item, "quantity", 1, "sprite", sprite, "itemDescription", description);
        }
        Image inventoryImage = Kit.Image("InventoryItemImage", inventory);
        TMP_Text inventoryName = Kit.Text("InventoryItemName", inventory);
        TMP_Text inventoryText = Kit.Text("InventoryItemDescription", inventory);
        Button drop = Kit.Button("DropButton", inventory);
        drop.gameObject.SetActive(false);
        // Slot1 to Slot4 each hold up to three items, start with the shared empty sprite and all
        // share the single DropButton.
        ItemSlot[] slots = Enumerable.Range(1, 4).Select(i => Slot("Slot" + i, inventory, 3, new[] { drop }, inventoryImage, inventoryName, inventoryText, shop, coins, full, empty, empty)).ToArray();
        foreach (ItemSlot slot in slots)
        {
            // One click on DropButton calls DropItem on each of the four slots in turn.
            drop.onClick.AddListener(slot.DropItem);
        }
        // The holder stays active while its Inventory child starts hidden.
        Kit.Add<InventoryManager>(inventoryHolder, "InventoryPanel", inventory, "itemSlot", slots);

        GameObject endOfDay = Kit.Make("EndOfDayPanel", canvas, false);
        Kit.Text("EndOfDayText", endOfDay, "The pharmacy is closed for today!");
        EndOfDay end = Kit.Add<EndOfDay>(endOfDay, "coins", coins, "reputations", reputation);
        // This scene gets a second Fade animator under the canvas for the end-of-day transitions;
        // Restart and Home go through the settings MenuButton.
        Kit.Add<GameSceneTransition>(endOfDay, "animator", Kit.Make("Fade", canvas).AddComponent<Animator>(), "endDayButton", Kit.Button("NextDay", endOfDay, end.NextDay),
            "restartButton", Kit.Button("Restart", endOfDay, menu.Retry), "homeButton", Kit.Button("Home", endOfDay, menu.BackMainMenu));
        // The day lasts 180 and a rewind is 60, in the units TimeController uses.
        Kit.Add<TimeController>(hud, "dayLength", 180f, "rewindAmount", 60f, "timeText", clock, "endOfDayPanel", endOfDay);

        // The Volume gets a profile that holds a Vignette override.
        VolumeProfile profile = ScriptableObject.CreateInstance<VolumeProfile>();
        profile.Add<Vignette>();
        GameObject camera = Kit.Make("VirtualCamera");
        camera.AddComponent<CinemachineBasicMultiChannelPerlin>();
        Kit.Add<Collider>(player, "radius", 0.8f);
        GameInput input = player.AddComponent<GameInput>();
        // Counters are selected through mask 1 << 9 = 512. The hold point is a child placed one
        // unit forward on z, and stamina starts full at 33.
        Player playerScript = Kit.Add<Player>(player, "gameInput", input, "countersLayerMask", (LayerMask)(1 << CounterLayer),
            "medicalObjectHoldPoint", Kit.Make("HoldPoint", player, true, 0f, 1f).transform, "OfficePanel", office, "EndOfDayPanel", endOfDay,
            "staminaBar", staminaBar, "stamina", 33f, "maxStamina", 33f, "walkingStaminaCost", 15f, "runningStaminaCost", 30f, "staminaChargeRate", 1.65f,
            "RestPanel", rest, "MainMenuPanel", settingsPanel, "CountdownPanel", countdown, "customerInteractionPanel", customerPanel,
            "PrescriptionPanel", prescriptionPanel, "InventoryPanel", inventory, "ShopPanel", shop,
            "globalVolume", Kit.Add<Volume>(Kit.Make("GlobalVolume"), "profile", profile), "virtualCamera", camera.AddComponent<CinemachineVirtualCamera>());
        player.AddComponent<Animator>();
        Kit.Add<PlayerAnimator>(player, "player", playerScript);
        // Each interaction component gets its own layer mask and prompt. The shop and inventory
        // components receive their panels through a field named "customerPanel".
        PlayerInteraction officeInteraction = Kit.Add<PlayerInteraction>(player, "interactableLayer", (LayerMask)(1 << OfficeLayer), "officePanel", office, "interactionPrompt", Prompt("OfficePrompt", canvas));
        CustomerInteraction customerInteraction = Kit.Add<CustomerInteraction>(player, "interactableLayer", (LayerMask)(1 << CustomerLayer), "customerPanel", customerPanel, "interactionPrompt", Prompt("CustomerPrompt", canvas), "SeedDialogue", seed);
        ShopInteraction shopInteraction = Kit.Add<ShopInteraction>(player, "interactableLayer", (LayerMask)(1 << ShopLayer), "customerPanel", shop, "interactionPrompt", Prompt("ShopPrompt", canvas), "SeedDialogue", seed);
        InventoryInteraction inventoryInteraction = Kit.Add<InventoryInteraction>(player, "interactableLayer", (LayerMask)(1 << StorageLayer), "customerPanel", inventory, "interactionPrompt", Prompt("StoragePrompt", canvas), "SeedDialogue", seed);
        CustomerPrescription prescription = Kit.Add<CustomerPrescription>(player, "dialogueTextUI", dialogue, "prescriptionUI", prescriptionText, "rxUI", rx,
            "prescriptionCheck", check, "dialogueDataList", dialogues, "showPrescription", showPrescription);
        seed.onClick.AddListener(prescription.ShowNextDialogue);
        // Close buttons are added only once the interaction components they call exist.
        Kit.Button("CloseCustomer", customerPanel, customerInteraction.CloseCustomerPanel);
        Kit.Button("CloseShop", shop, shopInteraction.CloseCustomerPanel);
        Kit.Button("CloseInventory", inventory, inventoryInteraction.CloseCustomerPanel);
        Kit.Button("CloseOffice", office, officeInteraction.CloseOfficePanel);

        // Both counters stand at z 8, straight ahead of the player's start at the origin, at x 0
        // and x 6.
        Counter("Medicine Counter", 0f, "Paracetamol Box");
        Counter("Vitamin Counter", 6f, "Vitamin Jar");
        // The desk is at x -10 with radius 1.5, to the left; the shop shelf mirrors it at x 10.
        Kit.Add<OfficeDesk>(Solid("Office Desk", OfficeLayer, 1.5f, -10f, 0f));
        Solid("Shop Shelf", ShopLayer, 1.5f, 10f, 0f);
        Solid("Storage Shelf", StorageLayer, 1.5f, -7f, -7f);
        // Each wall is a radius-100 collider centered 115 from the middle, so its near edge is at
        // 115 - 100 = 15, enclosing the play area.
        Solid("WallNorth", 0, 100f, 0f, 115f);
        Solid("WallSouth", 0, 100f, 0f, -115f);
        Solid("WallWest", 0, 100f, -115f, 0f);
        Solid("WallEast", 0, 100f, 115f, 0f);

        // Customers spawn at (8, -14), walk to the counter point at (0, -8) and leave toward the
        // exit at (14, -14).
        GameObject exit = Kit.Make("ExitPoint", null, true, 14f, -14f);
        // The customer is built once at the origin and passed to Engine.MakeAsset before it is
        // used as the spawner's only prefab.
        GameObject customer = Solid("Customer", CustomerLayer, 1f, 0f, 0f);
        Kit.Add<NavMeshAgent>(customer, "speed", 3.5f, "stoppingDistance", 0.5f);
        customer.AddComponent<Animator>();
        Kit.Add<CustomerMovement>(customer, "rejectOrder", reject, "endPoint", exit.transform);
        Engine.MakeAsset(customer);
        CustomerSpawner spawner = Kit.Add<CustomerSpawner>(Kit.Make("CustomerSpawner", null, true, 8f, -14f), "customerPrefabs", new[] { customer },
            "destinationPoint", Kit.Make("CounterPoint", null, true, 0f, -8f).transform, "minimumSpawnTime", 3f, "maximumSpawnTime", 8f, "endPoint", exit.transform);
        // A reject click calls RejectOrder first, then DeleteSpawnedCustomer, in the order the
        // listeners were added.
        reject.onClick.AddListener(prescription.RejectOrder);
        reject.onClick.AddListener(spawner.DeleteSpawnedCustomer);
    }

    private static DialogueData Dialogue(GameObject images, string text, string details, string rx)
    {
        // The check image's name and sprite are both the Rx label plus " Check", so "Rx:
        // Paracetamol" gives "Rx: Paracetamol Check".
        return new DialogueData { dialogueText = text, prescriptionDetails = details, rxLabel = rx, image = Kit.Image(rx + " Check", images, rx + " Check") };
    }

    private static ItemSlot Slot(string name, GameObject parent, int max, Button[] drop, Image image, TMP_Text itemName, TMP_Text description, GameObject shop, TMP_Text coins, TMP_Text full, Sprite empty, Sprite sprite)
    {
        GameObject slot = Kit.Make(name, parent);
        TMP_Text quantity = Kit.Text(name + " Quantity", slot, "0");
        // The quantity label starts disabled, so Show omits it.
        quantity.enabled = false;
        // Each slot also gets an image child with the given sprite and an inactive "Selected"
        // child used as its selectedShader.
        return Kit.Add<ItemSlot>(slot, "maxNumberOfItems", max, "quantityText", quantity, "itemImage", Kit.Add<Image>(Kit.Make(name + " Image", slot), "sprite", sprite),
            "DropButton", drop, "itemDescriptionImage", image, "itemDescriptionNameText", itemName, "itemDescriptionText", description,
            "selectedShader", Kit.Make(name + " Selected", slot, false), "shopPanel", shop, "coins", coins, "fullCapacity", full, "emptySprite", empty);
    }

    /// <summary>The interaction prompt: an object with a TextMeshProUGUI child.</summary>
    private static GameObject Prompt(string name, GameObject canvas)
    {
        GameObject prompt = Kit.Make(name, canvas);
        Kit.Text(name + "Text", prompt);
        return prompt;
    }

    /// <summary>An object with a sphere collider of the given radius on the given layer.</summary>
    private static GameObject Solid(string name, int layer, float radius, float x, float z)
    {
        // The position is set when the object is made, and the layer before the collider is added.
        GameObject solid = Kit.Make(name, null, true, x, z);
        solid.layer = layer;
        Kit.Add<Collider>(solid, "radius", radius);
        return solid;
    }

    /// <summary>A counter with its highlight and the medical object it hands out.</summary>
    private static void Counter(string name, float x, string medicine)
    {
        // The scriptable object and its prefab point at each other: the prefab's MedicalObject
        // holds the object, and the object's prefab field is set to the prefab's transform only
        // after Engine.MakeAsset.
        MedicalObjectSO medicalObject = ScriptableObject.CreateInstance<MedicalObjectSO>();
        medicalObject.objectName = medicine;
        medicalObject.sprite = Kit.Art(medicine);
        GameObject prefab = Kit.Make(medicine);
        Kit.Add<MedicalObject>(prefab, "medicalObjectSO", medicalObject);
        Engine.MakeAsset(prefab);
        medicalObject.prefab = prefab.transform;
        GameObject counter = Solid(name, CounterLayer, 1f, x, 8f);
        // SelectedCounterVisual is given the ClearCounter on the same object and an inactive
        // "Selected" child as its visual.
        Kit.Add<SelectedCounterVisual>(counter, "clearCounter", Kit.Add<ClearCounter>(counter, "medicalObjectSO", medicalObject), "visualGameObject", Kit.Make(name + " Selected", counter, false));
    }
}
