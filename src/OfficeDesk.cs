/*
 * An interactable desk that only logs its name when used.
 */
using UnityEngine;

public class OfficeDesk : MonoBehaviour
{
    public string objectName = "Office";

    public void Interact()
    {
        Debug.Log("Interacting with " + objectName);
    }
}
