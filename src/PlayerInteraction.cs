/*
 * Shows a "Press E" prompt naming any object on interactableLayer within interactionDistance, and
 * opens the office panel with a click sound when E is pressed. Update runs three steps in order:
 * find the interactable, refresh the prompt, then handle the key. CloseOfficePanel is public so UI
 * can close the panel and bring the prompt back.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PlayerInteraction : MonoBehaviour
{
    public LayerMask interactableLayer;
    public GameObject officePanel;
    public float interactionDistance = 2f;
    public GameObject interactionPrompt;
    private TextMeshProUGUI promptText;
    private GameObject currentInteractable;
    private AudioManager audioManager;
    
    void Start()
    {
        if (interactionPrompt != null)
        {
            promptText = interactionPrompt.GetComponentInChildren<TextMeshProUGUI>();
            interactionPrompt.SetActive(false);
        }
        // Needs an object tagged "Audio" that has an AudioManager.
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
    }
    
    void Update()
    {
        CheckForInteractable();
        UpdateInteractionPrompt();
        
        // Pressing E again while the panel is already open plays the click and re-opens it.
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
            // The prompt stays hidden while the panel is open but its text is still refreshed.
            // officePanel must be assigned here, even though InteractWithObject checks it for
            // null.
            if (!officePanel.activeSelf)
            {
                interactionPrompt.SetActive(true);
            }
            promptText.text = "Press E to interact with " + currentInteractable.name;
        }
        else
        {
            if (interactionPrompt != null && interactionPrompt.activeSelf)
                interactionPrompt.SetActive(false);
        }
    }
    
    void InteractWithObject()
    {
        if (officePanel != null)
        {
            officePanel.SetActive(true);
            interactionPrompt.SetActive(false); // Hide prompt before opening panel
        }
    }
    
    public void CloseOfficePanel()
    {
        if (officePanel != null)
        {
            officePanel.SetActive(false);
            // Shows the prompt even if nothing is in range. The next Update hides it again in that
            // case.
            interactionPrompt.SetActive(true); // Show prompt again after closing
        }
    }
    
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, interactionDistance);
    }
}
