/*
 * Shows a "Press E to interact with Shop" prompt when any object on interactableLayer is within
 * interactionDistance, and opens the customer panel with a click sound on E. Update finds the
 * interactable, refreshes the prompt, then handles the key in that order. CloseCustomerPanel is
 * public so UI can close the panel and bring the prompt back.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ShopInteraction : MonoBehaviour
{
    public LayerMask interactableLayer;
    public GameObject customerPanel;
    public float interactionDistance = 2f;
    public GameObject interactionPrompt;
    private TextMeshProUGUI promptText;
    private GameObject currentInteractable;
    private CustomerPrescription customerPrescription;

    [SerializeField] public Button SeedDialogue;

    private AudioManager audioManager;

    void Start()
    {
        if (interactionPrompt != null)
        {
            promptText = interactionPrompt.GetComponentInChildren<TextMeshProUGUI>();
            interactionPrompt.SetActive(false);
        }
        // Reads CustomerPrescription from this same GameObject. It is null if that component is
        // not present.
        customerPrescription = GetComponent<CustomerPrescription>();
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
    }

    void Update()
    {
        CheckForInteractable();
        UpdateInteractionPrompt();

        // Pressing E again while the panel is open plays the click and re-opens it.
        if (currentInteractable != null && Input.GetKeyDown(KeyCode.E))
        {
            audioManager.PlayClickSound(audioManager.Click);
            InteractWithObject();
        }
    }

    void CheckForInteractable()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, interactionDistance, interactableLayer);
        if (hitColliders.Length > 0)
        {
            // Takes whichever collider comes first in the array, which is not necessarily the
            // nearest one.
            currentInteractable = hitColliders[0].gameObject;
        }
        else
        {
            currentInteractable = null;
        }
    }

    void UpdateInteractionPrompt()
    {
        if (currentInteractable != null && interactionPrompt != null)
        {
            // The prompt stays hidden while the customer panel is open. customerPanel must be
            // assigned here even though the open and close methods check it for null.
            if (!customerPanel.activeSelf)
            {
                interactionPrompt.SetActive(true);
            }
            promptText.text = "Press E to interact with Shop";
        }
        else
        {
            if (interactionPrompt != null && interactionPrompt.activeSelf)
                interactionPrompt.SetActive(false);
        }
    }

    void InteractWithObject()
    {
        if (customerPanel != null)
        {
            customerPanel.SetActive(true);
            interactionPrompt.SetActive(false); // Hide prompt before opening panel

        }
    }

    public void CloseCustomerPanel()
    {
        if (customerPanel != null)
        {
            customerPanel.SetActive(false);
            // Shows the prompt even if nothing is in range. The next Update hides it again in that
            // case.
            interactionPrompt.SetActive(true); // Show prompt again after closing
        }
    }

    /// <summary>
    /// Draws the detection radius in the editor when this object is selected.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, interactionDistance);
    }
}
