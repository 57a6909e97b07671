/*
 * Applies the saved quality level on start and shows it in the dropdown. A missing key reads as
 * level 0.
 */
using UnityEngine;
using TMPro;

public class Graphics : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown graphicsDropdown;
    private void Start()
    {
        int qualityIndex = PlayerPrefs.GetInt("user_quality");
        QualitySettings.SetQualityLevel(qualityIndex);
        graphicsDropdown.value = qualityIndex;
    }
}
