using UnityEngine;

/// <summary>
/// Places items into ItemSlots and tracks whether the last add found no room.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    public GameObject InventoryPanel;
    public ItemSlot[] itemSlot;

    public bool fullCapacity;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Returns the quantity not stored, so 0 means everything fit.
    /// </summary>
    public int AddItem(string itemName, int quantity, Sprite itemSprite, string itemDescription)
    {
        Debug.Log("Adding " + quantity + " " + itemName + " to inventory");
        // Ensure itemSlot array is initialized
        if (itemSlot == null || itemSlot.Length == 0)
        {
            Debug.LogError("Item slots are not initialized!");
            return quantity; // Return the quantity to indicate no items were added
        }

        for (int i = 0; i < itemSlot.Length; i++)
        {
            if (itemSlot[i] == null)
            {
                Debug.LogWarning($"Item slot {i} is null. Skipping.");
                continue;
            }

            if (itemSlot[i].isFull == false)
            {
                // Uses the first non-full slot holding the same name or an empty one. Only that
                // one slot is tried, and its overflow is returned, not spread to later slots.
                if(itemSlot[i].itemName == itemName || itemSlot[i].quantity == 0)
                {
                    return itemSlot[i].AddItem(itemName, quantity, itemSprite, itemDescription);
                }
            
            }
        }

        // If no slots are available, log a warning but do not throw an exception
        Debug.LogWarning("Inventory is full. Unable to add more items.");
        // Stays true until ItemSlot.DropItem clears it.
        fullCapacity = true;
        return quantity; // Return remaining quantity to indicate items were not added
    }

    public void DeselectAllSlots()
    {
        // Every slot must be non-null here, unlike in AddItem.
        for (int i = 0; i < itemSlot.Length; i++)
        {
            itemSlot[i].selectedShader.SetActive(false);
        }
    }
}
