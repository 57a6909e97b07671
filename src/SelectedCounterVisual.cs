/*
 * Turns this counter's highlight on only when the Player's selected counter is this counter. It
 * subscribes in Start, so Player.Instance must already be set by Player's Awake.
 */
using UnityEngine;

public class SelectedCounterVisual : MonoBehaviour
{
    [SerializeField] private ClearCounter clearCounter;
    [SerializeField] private GameObject visualGameObject;

    private void Start() {
        Player.Instance.OnSelectedCounterChange += Player_OnSelectedCounterChange;
    }
    private void Player_OnSelectedCounterChange(object sender, Player.OnSelectedCounterChangeEventArgs e) {
        if(e.selectedCounter == clearCounter) {
            visualGameObject.SetActive(true);
        } else {
            visualGameObject.SetActive(false);
        }
    }
 
}
