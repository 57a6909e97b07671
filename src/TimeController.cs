using UnityEngine;
using TMPro;

/// <summary>
/// The day's clock: it runs the working day down, shows the time left, and opens the end-of-day
/// panel when the day is over.
/// </summary>
public class TimeController : MonoBehaviour
{
    [SerializeField] private float dayLength = 300f;
    [SerializeField] private float rewindAmount = 60f;
    [SerializeField] private TMP_Text timeText;
    [SerializeField] private GameObject endOfDayPanel;

    private float timeLeft;
    private bool dayOver;

    void Start()
    {
        timeLeft = dayLength;
    }

    void Update()
    {
        if (dayOver)
        {
            return;
        }

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            timeLeft = 0f;
            dayOver = true;
            endOfDayPanel.SetActive(true);
        }

        int secondsLeft = Mathf.CeilToInt(timeLeft);
        timeText.text = (secondsLeft / 60) + ":" + (secondsLeft % 60).ToString("00");
    }

    /// <summary>
    /// Gives back rewindAmount seconds, but never more than the day's length.
    /// </summary>
    public void ReverseTime()
    {
        timeLeft = Mathf.Min(timeLeft + rewindAmount, dayLength);
    }
}
