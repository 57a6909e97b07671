/*
 * An item that can be picked up or bought, holding its name, count, sprite and description, which
 * it hands to the scene's InventoryManager. Start finds the manager by type and then through an
 * object named InventoryPanel, so AddtoInventory only works after Start has run.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    [SerializeField]
    private string itemName; // Name of the item
    [SerializeField]
    private int quantity; // Amount of item

    [SerializeField]
    private Sprite sprite; // Images of the Item

    [TextArea]
    [SerializeField]
    private string itemDescription; // Description of the item

    private InventoryManager inventoryManager;

    void Start()
    {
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
    }

    public void AddtoInventory()
    {
        if (inventoryManager != null)
        {
            int leftOverItems = inventoryManager.AddItem(itemName, quantity, sprite, itemDescription);
            // The manager returns the units that did not fit, and keeping them as the new quantity
            // means a later call offers only the rest: offering 5 with 2 returned leaves 2. When
            // everything fits, the quantity stays as it was.
            if (leftOverItems > 0)
            {
                quantity = leftOverItems;
                return;
            }
            
        }
        else
        {
            Debug.LogError("Cannot add to inventory. InventoryManager is null.");
        }
    }
}
