using UnityEngine.InputSystem;

/// <summary>
/// The class that the Input System generates from the project's input actions: the Player map,
/// with Move (W/A/S/D as a 2D vector) and Interact (E).
/// </summary>
public class PlayerInputActions
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        public InputAction Move { get; } = new InputAction("Move");
        public InputAction Interact { get; } = new InputAction("Interact", binding: "<Keyboard>/e");

        public PlayerActions()
        {
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
        }

        public void Enable()
        {
            Move.Enable();
            Interact.Enable();
        }

        public void Disable()
        {
            Move.Disable();
            Interact.Disable();
        }
    }
}
