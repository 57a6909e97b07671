/*
 * A serializable bundle of dialogue text, prescription details, label and image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DialogueData
{
    public string dialogueText;
    public string prescriptionDetails;
    public string rxLabel;
    public Image image;
}
