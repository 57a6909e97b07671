using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CircularTimer : MonoBehaviour
{
    public float time;
    public TMP_Text timerText;
    public Image fill;
    public float max;
    public Button rejectOrder;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {   
        time -= Time.deltaTime;

        timerText.text = ((int)time).ToString();

        // Fill shrinks with the time left, e.g. 30 of a max of 60 gives 0.5.
        fill.fillAmount = time/max;

        // The reset comes before the invoke, so reject fires once per countdown, not every frame.
        if(time <= 0)
        {
            time = 61f;
            rejectOrder.onClick.Invoke();
        }
    }
}
