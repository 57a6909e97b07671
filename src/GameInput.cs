/*
 * Wraps the generated input-action asset: it enables the Player action map when the object wakes
 * and disables it on destroy, turns each Interact press into a C# event, and reads Move as a
 * direction vector.
 */
using System;
using UnityEngine;

public class GameInput : MonoBehaviour
{
    private PlayerInputActions playerInputActions;

    public event EventHandler OnInteractAction;
    
    private void Awake()
    {
        playerInputActions = new PlayerInputActions();
        playerInputActions.Player.Enable();

        playerInputActions.Player.Interact.performed += Interact_performed;
    }

    private void OnDestroy()
    {
        playerInputActions.Player.Disable();
    }

    private void Interact_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        OnInteractAction?.Invoke(this, EventArgs.Empty);
    }

    public Vector2 GetMovementVectorNormalized()
    {
        Vector2 inputVector = playerInputActions.Player.Move.ReadValue<Vector2>();

        // Normalizing keeps diagonal input such as (1,1) at length 1 (about 0.707 per axis), so
        // diagonal movement is no faster than straight movement.
        inputVector = inputVector.normalized;
        return inputVector;
    }
}
