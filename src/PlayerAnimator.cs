/*
 * Copies Player's walking and running flags into the Animator's IsWalking and IsRunning bools
 * every frame. The Animator comes from the same GameObject.
 */
using UnityEngine;

public class PlayerAnimator : MonoBehaviour
{
    private const string IS_WALKING = "IsWalking";
    private const string IS_RUNNING = "IsRunning";


    private Animator animator;

    [SerializeField] private Player player;

     private void Awake() {
        animator = GetComponent<Animator>();
    }

    private void Update() {
        animator.SetBool(IS_WALKING, player.IsWalking());
        animator.SetBool(IS_RUNNING, player.IsRunning());
    }
}
