/*
 * Shows the reset button at start only if the play panel is already active. ResetVisible and
 * ResetNotVisible let UI show or hide it later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetProgress : MonoBehaviour
{
    [SerializeField] private Button resetButton;
    [SerializeField] private GameObject PlayPanel;
    private void Start()
    {
        if(PlayPanel.activeSelf){
            resetButton.gameObject.SetActive(true);
        }
        else{
            resetButton.gameObject.SetActive(false);
        }
    }

    public void ResetVisible()
    {
        resetButton.gameObject.SetActive(true);
    }

    public void ResetNotVisible()
    {
        resetButton.gameObject.SetActive(false);
    }
}
