/*
 * Data asset for a medical object, holding its prefab, sprite and display name.
 */
using UnityEngine;

/// <summary>
/// Lets these assets be created from the editor's Create menu.
/// </summary>
[CreateAssetMenu()]
public class MedicalObjectSO : ScriptableObject
{
    public Transform prefab;
    public Sprite sprite;
    public string objectName;
}
