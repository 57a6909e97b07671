/*
 * Picks an unused dialogue entry at random and writes its text, prescription details, Rx label and
 * sprite into the UI, one order at a time. ShowNextDialogue sets orderInProgress and RejectOrder
 * clears it, so calls must alternate; a second ShowNextDialogue before a reject only logs a
 * message. RejectOrder also resets the scene's CircularTimer to 61 seconds.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;

public class CustomerPrescription : MonoBehaviour
{
    [SerializeField]
    private TMP_Text dialogueTextUI;
    [SerializeField]
    private TMP_Text prescriptionUI;
    [SerializeField]
    private TMP_Text rxUI;

    [SerializeField]
    private Image prescriptionCheck;

    public List<DialogueData> dialogueDataList = new List<DialogueData>();
    private List<int> usedIndices = new List<int>();

    public bool orderInProgress = false;

    [SerializeField]
    private int randomIndex;

    [SerializeField]
    private Button showPrescription;

    private CircularTimer circularTimer;

    public void ShowNextDialogue()
    {
        if (usedIndices.Count < dialogueDataList.Count && !orderInProgress)
        {
            randomIndex = Random.Range(0, dialogueDataList.Count);
            // The loop always ends because usedIndices holds distinct in-range indices and the
            // guard keeps its count below the list's count. For example, with 3 entries and
            // usedIndices {0, 2}, it redraws until it gets 1. With an empty list, the guard fails
            // and the All dialogues message is logged.
            do
            {
                randomIndex = Random.Range(0, dialogueDataList.Count);
            }
            while (usedIndices.Contains(randomIndex));
            
            usedIndices.Add(randomIndex);
            
            // Display the selected dialogue data
            dialogueTextUI.text = dialogueDataList[randomIndex].dialogueText;
            prescriptionUI.text = dialogueDataList[randomIndex].prescriptionDetails;
            rxUI.text = dialogueDataList[randomIndex].rxLabel;
            prescriptionCheck.sprite = dialogueDataList[randomIndex].image.sprite;

            //Show prescription button only when there is prescription: 
            if(rxUI.text != "No Prescription Needed") 
            {
                showPrescription.gameObject.SetActive(true);
            }
            else
            {
                showPrescription.gameObject.SetActive(false);
            }

            orderInProgress = true;
        }
        else if(orderInProgress)
        {
            Debug.Log("Order is already in progress!");
        }
        else
        {
            Debug.Log("All dialogues have been shown!");
        }
    }
    public void RejectOrder()
    {
        orderInProgress = false;

        circularTimer = FindObjectOfType<CircularTimer>();
        if (circularTimer != null)
        {
            circularTimer.time = 61f;
        }
    }
}
