using UnityEngine;
using TMPro;

/// <summary>
/// Shows a prompt when an interactable-layer collider is within range and opens the customer panel
/// on E.
/// </summary>
public class InventoryInteraction : MonoBehaviour
{
    public float interactionDistance = 2f;
    public LayerMask interactableLayer;
    public GameObject customerPanel;
    public GameObject interactionPrompt;
    private TextMeshProUGUI promptText;
    private GameObject currentInteractable;
    private CustomerPrescription customerPrescription;
    [SerializeField] public UnityEngine.UI.Button SeedDialogue;

    private AudioManager audioManager;

    void Start()
    {
        // Ensure interaction prompt is hidden initially
        if (interactionPrompt != null)
        {
            promptText = interactionPrompt.GetComponentInChildren<TextMeshProUGUI>();
            interactionPrompt.SetActive(false);
        }
        customerPrescription = GetComponent<CustomerPrescription>();

        // Needs an object tagged "Audio" that has an AudioManager.
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
    }

    void Update()
    {
        
        // Check for nearby interactable objects
        CheckForInteractable();

        // Update interaction prompt UI
        UpdateInteractionPrompt();

        // Handle interaction input
        if (currentInteractable != null && Input.GetKeyDown(KeyCode.E))
        {
            // The click plays before the panel opens.
            audioManager.PlayClickSound(audioManager.Click);
            InteractWithObject();
        }
    }

    void CheckForInteractable()
    {
        // Check for interactable objects within a sphere around the player
        Collider[] objectsInRange = Physics.OverlapSphere(transform.position, interactionDistance, interactableLayer);
        
        // Any hit counts, and only the first returned collider is kept.
        if (objectsInRange.Length > 0)
        {
            currentInteractable = objectsInRange[0].gameObject; // Get the first detected object
        }
        else
        {
            currentInteractable = null; // No interactable found
        }
    }

    void UpdateInteractionPrompt()
    {
        // Runs every frame, so the prompt follows range changes at once.
        if (currentInteractable != null && interactionPrompt != null)
        {
            // Only show the prompt if the customer panel is not active
            if (!customerPanel.activeSelf)
            {
                // Not shown while the customer panel is open, so opening the panel keeps it hidden
                // on later frames.
                interactionPrompt.SetActive(true); // Show the interaction prompt if no other UI is overriding it
            }
            // promptText is set in Start only when interactionPrompt exists, which this condition
            // also requires.
            promptText.text = "Press E to interact with Inventory";
        }
        else if (interactionPrompt != null && interactionPrompt.activeSelf)
        {
            interactionPrompt.SetActive(false); // Hide the prompt when no interactable object is nearby
        }
    }

    void InteractWithObject()
    {
        // Activate the customer panel
        if (customerPanel != null)
        {
            customerPanel.SetActive(true);
            // Hidden here and kept hidden by the panel check in UpdateInteractionPrompt.
            interactionPrompt.SetActive(false);
        }
    }

    public void CloseCustomerPanel()
    {
        // Hide the customer panel when the close button is clicked
        if (customerPanel != null)
        {
            customerPanel.SetActive(false);
            // Shown regardless of range. The next Update hides it again if nothing is near.
            interactionPrompt.SetActive(true); // Re-enable the interaction prompt
        }
    }

    // Optional: Draw a gizmo in the editor to visualize the detection range
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, interactionDistance);
    }
}
