/*
 * Turns two mouse buttons and the cursor position into hand actions for climbing. On the ground, a
 * first press of a hand starts that hand aiming, and a second press of the same hand tries to
 * grab. While climbing, a press grabs and a release lets go and sets that hand aiming. Each frame,
 * Update moves the aiming hand to the cursor; _activeAimingHand is the shared state that decides
 * which hand, if any, follows the cursor.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MouseClimbingInput : MonoBehaviour
{
    [Header("Hands")]
    public HandController LeftHand;
    public HandController RightHand;

    [Header("Input Actions")]
    public InputActionReference MousePositionAction;
    public InputActionReference LeftHandAction;
    public InputActionReference RightHandAction;

    [Header("Camera")]
    public Camera MainCamera;
    public ClimberController Climber;

    /// <summary>
    /// Holds the hand that is aiming from the ground, so a repeated press on the same hand can be
    /// told apart from a switch to the other hand.
    /// </summary>
    private HandController GroundedAimingHand;
    private HandController _activeAimingHand;

    private void Awake()
    {
        if (MainCamera == null)
            MainCamera = Camera.main;
    }

    private void OnEnable()
    {
        MousePositionAction.action.Enable();
        LeftHandAction.action.Enable();
        RightHandAction.action.Enable();

        LeftHandAction.action.performed += OnLeftPressed;
        LeftHandAction.action.canceled += OnLeftReleased;

        RightHandAction.action.performed += OnRightPressed;
        RightHandAction.action.canceled += OnRightReleased;
    }

    private void OnDisable()
    {
        LeftHandAction.action.performed -= OnLeftPressed;
        LeftHandAction.action.canceled -= OnLeftReleased;

        RightHandAction.action.performed -= OnRightPressed;
        RightHandAction.action.canceled -= OnRightReleased;

        MousePositionAction.action.Disable();
        LeftHandAction.action.Disable();
        RightHandAction.action.Disable();
    }

    private void Update()
    {
        UpdateAimingHand();
    }

    private void OnLeftPressed(InputAction.CallbackContext context)
    {
        if (!Climber.IsClimbing)
        {
            HandleGroundedHandPress(LeftHand);
            return;
        }

        LeftHand.TryGrab();
        _activeAimingHand = null;
    }

    private void OnLeftReleased(InputAction.CallbackContext context)
    {
        // Releases on the ground are ignored, so grounded aiming continues after the button is let
        // go.
        if (!Climber.IsClimbing)
            return;

        LeftHand.Release();
        _activeAimingHand = LeftHand;
    }

    private void OnRightPressed(InputAction.CallbackContext context)
    {
        if (!Climber.IsClimbing)
        {
            HandleGroundedHandPress(RightHand);
            return;
        }

        RightHand.TryGrab();
        _activeAimingHand = null;
    }

    private void OnRightReleased(InputAction.CallbackContext context)
    {
        if (!Climber.IsClimbing)
            return;
        
        RightHand.Release();
        _activeAimingHand = RightHand;
    }

    private void HandleGroundedHandPress(HandController hand)
    {
        if (GroundedAimingHand != hand)
        {
            GroundedAimingHand = hand;
            _activeAimingHand = hand;

            hand.StartGroundedAiming();
        }
        else
        {
            hand.TryGrab();

            // State is cleared only if the grab actually started climbing; a failed grab leaves
            // the hand aiming for another try.
            if (Climber.IsClimbing)
            {
                GroundedAimingHand = null;
                _activeAimingHand = null;
            }
        }
    }

    private void UpdateAimingHand()
    {
        if (_activeAimingHand == null)
            return;

        Vector2 mouseScreen = MousePositionAction.action.ReadValue<Vector2>();

        Vector3 mouseWorld = MainCamera.ScreenToWorldPoint(mouseScreen);

        // The z value is replaced by the hand target's z, so the aim point stays in the hand's
        // plane.
        mouseWorld.z = _activeAimingHand.Target.position.z;

        _activeAimingHand.SetAimPosition(mouseWorld);
    }
}
