/*
 * Handles one inventory slot's data and UI. It stacks items up to a per-slot maximum, shows the
 * selected slot in a shared description panel, buys an item for 10 coins on right-click while the
 * shop panel is open, and removes one unit per drop. InventoryManager fills slots through AddItem
 * and reads isFull, itemName and quantity to choose one. DropItem clears the manager's
 * fullCapacity flag when a slot empties, so buying can resume.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ItemSlot : MonoBehaviour, IPointerClickHandler
{
    public string itemName; // Name of the item
    public int quantity; // Amount of item
    public Sprite itemSprite; // Images of the Item
    /// <summary>
    /// Set when quantity reaches maxNumberOfItems, and only DropItem clears it. InventoryManager
    /// skips slots that are full.
    /// </summary>
    public bool isFull; // For keeping track if the item is full

    [SerializeField]
    private int maxNumberOfItems; // Number of items that can be stored in the same slot

    [SerializeField]
    private TMP_Text quantityText; // Text that displays the quantity of the item
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Button[] DropButton;

    public Image itemDescriptionImage;
    public TMP_Text itemDescriptionNameText;
    public TMP_Text itemDescriptionText;
    public string itemDescription; // Description of the item

    public GameObject selectedShader;
    public bool thisItemSelected;

    private InventoryManager inventoryManager;

    [SerializeField]
    private GameObject shopPanel;
    [SerializeField]
    private TMP_Text coins; 
    [SerializeField]
    private TMP_Text fullCapacity;

    private AudioManager audioManager;

    public Sprite emptySprite;
    /// <summary>
    /// Assigned in OnRightClick from the Item component on this same GameObject, and that Item is
    /// what gets added after a purchase.
    /// </summary>
    public Item item;
    

    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
    }

/// <summary>
/// Merges an incoming stack into this slot and returns the units that did not fit, or 0 when all
/// fit. The incoming name, sprite and description overwrite the slot's own without any comparison,
/// so the caller must pick a matching or empty slot. With a maximum of 5, holding 3 and adding 4
/// gives 7; the slot caps at 5, becomes full and returns 2.
/// </summary>
public int AddItem(string itemName, int quantity, Sprite itemSprite, string itemDescription)
{
    if (isFull)
    {
        return quantity;
    }

    this.itemName = itemName;
    this.itemSprite = itemSprite;
    this.itemImage.sprite = itemSprite;
    this.itemDescription = itemDescription;

    this.quantity += quantity;

    if (this.quantity >= maxNumberOfItems)
    {
        quantityText.text = maxNumberOfItems.ToString();
        quantityText.enabled = true;
        isFull = true;

        // Calculate and return the remaining quantity
        int extraItems = this.quantity - maxNumberOfItems;
        this.quantity = maxNumberOfItems; // Cap the quantity at max
        return extraItems;
    }

    quantityText.text = this.quantity.ToString();
    quantityText.enabled = true;

    return 0; // No extra items left
}

    /// <summary>
    /// Left clicks always select this slot, while right clicks count only while the shop panel is
    /// showing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Check if it was a left-click
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OnLeftClick();
        }
        
        // Check if it was a right-click
        if (eventData.button == PointerEventData.InputButton.Right && shopPanel.activeSelf)
        {
            OnRightClick();
        }
    }

    public void OnLeftClick()
    {
        // Hide all drop buttons
        foreach (var button in DropButton)
        {
            if (button != null)
            {
                button.gameObject.SetActive(false);
            }
            else
            {
                Debug.LogWarning("Button in DropButton is null!");
            }
        }
        Debug.Log($"Left click on {itemName}");

        // Every slot in the scene is scanned so that only this one keeps its highlight and
        // selected flag, which DropItem checks.
        ItemSlot[] allItemSlots = FindObjectsOfType<ItemSlot>();

        foreach (ItemSlot slot in allItemSlots)
        {
            if (slot != this && slot.selectedShader.activeSelf)
            {
                slot.selectedShader.SetActive(false);
                slot.thisItemSelected = false;
            } 
        }
        selectedShader.SetActive(true);
        thisItemSelected = true;


        itemDescriptionNameText.text = this.itemName;
        itemDescriptionText.text = this.itemDescription;
        itemDescriptionImage.sprite = this.itemSprite;

        // A slot with no sprite is treated as empty: the placeholder image is shown and the drop
        // buttons stay hidden, so nothing can be dropped from it.
        if (itemDescriptionImage.sprite == null)
        {
            itemDescriptionImage.sprite = emptySprite;
            
            foreach (var button in DropButton)
            {
                if (button != null)
                {
                    button.gameObject.SetActive(false);
                }
            }

        } else {

            foreach (var button in DropButton)
            {
                if (button != null)
                {
                    button.gameObject.SetActive(true);
                }
            }
        }
    }

/// <summary>
/// Buys this slot's item. It selects the slot, charges 10 coins from the displayed balance, then
/// adds the Item on this object to the inventory. A full inventory or a balance under 10 plays the
/// refusal sound and returns before anything is added, and the full case also shows the capacity
/// notice.
/// </summary>
public void OnRightClick()
{
    Debug.Log($"Right click on {itemName}");

    if (shopPanel != null && shopPanel.activeSelf)
    {
        OnLeftClick();

        // Access the Item component
        item = gameObject.GetComponent<Item>();
        if (item != null)
        {
            // Parse the current coins
            int currentCoins = int.Parse(Regex.Replace(coins.text, ",", ""));           

            // Find the InventoryManager in the scene
            inventoryManager = FindObjectOfType<InventoryManager>();
            if (inventoryManager == null)
            {
                GameObject inventoryPanel = GameObject.Find("InventoryPanel");
                if (inventoryPanel != null)
                {
                    inventoryManager = inventoryPanel.GetComponent<InventoryManager>();
                }
            }
            if (inventoryManager == null)
            {
                Debug.LogWarning("InventoryManager could not be found. Ensure it is attached to the correct GameObject.");
            }

            // The balance comes from the displayed text with commas stripped, so "1,250" becomes
            // 1250. A purchase needs at least 10 coins and a manager not flagged full.
            if (currentCoins >= 10 && !inventoryManager.fullCapacity)
            {
                currentCoins -= 10;
                coins.text = currentCoins.ToString("N0");
                Debug.Log("Coins: " + currentCoins.ToString());

                audioManager.PlayBuySound(audioManager.Buy);
            } else if(inventoryManager.fullCapacity == true)
            {
                Debug.Log("Full Inventory Capacity");                
                fullCapacity.gameObject.SetActive(true);
                audioManager.PlayNotBuySound(audioManager.NotBuy);
                return;
            } else {
                Debug.Log("Not enough coins!");
                audioManager.PlayNotBuySound(audioManager.NotBuy);
                return;
            }

            // Reached only after the coins were charged, because both refusal branches return
            // earlier.
            item.AddtoInventory();
            Debug.Log($"Added {itemName} to inventory.");
        }
        else
        {
            Debug.LogError("Item component is missing on this GameObject!");
        }
    }
}


    /// <summary>
    /// Removes one unit from the selected slot; slots that are not selected ignore the call. Any
    /// drop leaves the slot not full, and at zero the slot and the description panel are cleared,
    /// so AddItem later sees quantity 0.
    /// </summary>
    public void DropItem()
    {
        if (thisItemSelected)
        {
            Debug.Log($"Dropping {itemName}");
            quantity -= 1;
            quantityText.text = quantity.ToString();
            isFull = false;

            // At zero every item field is cleared, including the sprite that OnLeftClick checks to
            // decide whether the drop buttons appear.
            if (quantity <= 0)
            {
                itemImage.sprite = emptySprite;
                quantityText.enabled = false;
                itemDescription = "";
                itemName = "";
                itemDescriptionNameText.text = "";
                itemDescriptionText.text = "";
                itemDescriptionImage.sprite = emptySprite; // Ensure it's visually cleared
                itemSprite = null;

                foreach (var button in DropButton)
                {
                    if (button != null)
                    {
                        Debug.Log($"Deactivating button: {button.name}");
                        button.gameObject.SetActive(false);
                    }
                    else
                    {
                        Debug.LogWarning("Button in DropButton is null!");
                    }
                }

                // Find the InventoryManager in the scene
                inventoryManager = FindObjectOfType<InventoryManager>();
                if (inventoryManager == null)
                {
                    GameObject inventoryPanel = GameObject.Find("InventoryPanel");
                    if (inventoryPanel != null)
                    {
                        inventoryManager = inventoryPanel.GetComponent<InventoryManager>();
                    }
                }

                if (inventoryManager == null)
                {
                    Debug.LogWarning("InventoryManager could not be found. Ensure it is attached to the correct GameObject.");
                }
                if (inventoryManager == null)
                {
                    Debug.LogError("InventoryManager is missing on this GameObject!");
                    return;
                }
                // An emptied slot frees space, so the manager's full flag and the on-screen notice
                // are reset, which lets OnRightClick buy again.
                inventoryManager.fullCapacity = false;
                fullCapacity.gameObject.SetActive(false);
            }
        }
        else
        {
            return;
        }
    }
}
