/*
 * Runs a five-second countdown each time the object is enabled, showing the remaining whole
 * seconds and hiding the panel once time runs out.
 */
using UnityEngine;
using TMPro;

public class CountdownTimer : MonoBehaviour
{
    [SerializeField] GameObject CountdownPanel;
    [SerializeField] TMP_Text CountdownTime;

    private float countdownDuration = 5f;
    private float countdownTimer;

    private void OnEnable()
    {
        countdownTimer = countdownDuration;
        CountdownPanel.SetActive(true);
    }

    private void Update()
    {
        if(countdownTimer > 0f){
            countdownTimer -= Time.deltaTime;

            // Rounding up shows 4.2 seconds as 5, so the label counts 5 down to 1.
            CountdownTime.text = Mathf.CeilToInt(countdownTimer).ToString();
        } else {
            CountdownPanel.SetActive(false);
        }
    }
}
