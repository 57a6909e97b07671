/*
 * Lets the player talk to a nearby customer. Each frame it checks a sphere around this object for
 * colliders on interactableLayer, keeps one hit as the current target, and shows or hides a text
 * prompt to match. Pressing E while there is a target plays the chat sound, invokes the
 * SeedDialogue button's click handlers and opens customerPanel. CloseCustomerPanel closes the
 * panel and shows the prompt again. Start finds the AudioManager through the object tagged Audio,
 * so Start throws if no such object exists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CustomerInteraction : MonoBehaviour
{
    public LayerMask interactableLayer;
    public float interactionDistance = 2f;
    public GameObject customerPanel;
    public GameObject interactionPrompt;
    private TextMeshProUGUI promptText;
    private GameObject currentInteractable;
    private CustomerPrescription customerPrescription;

    [SerializeField]
    public Button SeedDialogue;

    AudioManager audioManager;

    void Start()
    {
        if (interactionPrompt != null)
        {
            promptText = interactionPrompt.GetComponentInChildren<TextMeshProUGUI>();
            interactionPrompt.SetActive(false);
        }
        customerPrescription = GetComponent<CustomerPrescription>();
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
    }

    void Update()
    {
        CheckForInteractable();
        UpdateInteractionPrompt();

        if (currentInteractable != null && Input.GetKeyDown(KeyCode.E))
        {
            audioManager.PlayChatSound(audioManager.Chat);
            InteractWithObject();
        }
    }

    void CheckForInteractable()
    {
        // Only the first collider returned is used, and OverlapSphere does not sort its results by
        // distance. With several customers in range, the target may not be the closest one.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, interactionDistance, interactableLayer);
        if (hitColliders.Length > 0)
        {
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
            if (!customerPanel.activeSelf)
            {
                interactionPrompt.SetActive(true);
            }
            promptText.text = "Press E to interact with Customer";
        }
        else if (interactionPrompt != null && interactionPrompt.activeSelf)
        {
            interactionPrompt.SetActive(false);
        }
    }

    void InteractWithObject()
    {
        if (customerPanel != null)
        {
            SeedDialogue.onClick.Invoke();
            customerPanel.SetActive(true);
            interactionPrompt.SetActive(false);
        }
    }

    public void CloseCustomerPanel()
    {
        if (customerPanel != null)
        {
            customerPanel.SetActive(false);
            interactionPrompt.SetActive(true);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, interactionDistance);
    }
}
