/*
 * Runs one hand through Resting, Aiming and Holding. While aiming, its Target moves by input or to
 * a world point, clamped to MaxArmReach around the shoulder, or around BodyAnchor without one.
 * TryGrab first tries an item or the victory ladder, then a Grip within GrabRadius, otherwise bare
 * rock at the aim point; a hold costs common stamina unless the rope effect is active, starts
 * climbing and asks the climber to close any reach gap. While holding, the hand drains its own
 * stamina and follows its hold, dropping back to Aiming when that stamina runs out.
 */
using UnityEngine;

public class HandController : MonoBehaviour
{
    public bool IsLeftHand;

    [Header("References")]
    public Transform Target;
    public Transform BodyAnchor;
    public StaminaSystem Stamina;

    [Header("Grip Settings")]
    public LayerMask GripMask;
    public GripData RawRockData;

    [Header("Hand Visual")]
    public SpriteRenderer handSpriteRenderer;
    public Sprite openHandSprite;
    public Sprite closedHandSprite;

    [Header("Aiming")]
    public float AimSpeed = 5f;
    public float MaxArmReach = 1.55f;
    
    [Header("Reach")]
    public Transform Shoulder;
    
    [Header("Pickup")]
    public LayerMask itemMask;
    public PlayerStatusEffects StatusEffects;
    public ClimberController Climber;
    public Transform GroundedRestPoint;
    public float GrabRadius = 0.25f;
    public float itemPickupRadius = 0.35f;


    private Grip _currentGrip;
    /// <summary>
    /// Source of the drain rate; RawRockData for bare-rock holds and null when not holding.
    /// </summary>
    private GripData _currentGripData;
    /// <summary>
    /// Anchor of a bare-rock hold, shifted with the world by ApplyWorldDelta since no Grip
    /// transform carries it.
    /// </summary>
    private Vector3 _rawRockWorldPosition;
    [SerializeField] private HandState state = HandState.Resting; 
    public HandState State => state;

    public bool IsHolding => State == HandState.Holding;

    private void Update()
    {
        // Outside climbing, stamina neither drains nor recovers; only a resting hand is parked, so
        // an aiming hand can still move.
        if (Climber != null && !Climber.IsClimbing)
        {
            if (State == HandState.Resting && GroundedRestPoint != null)
                Target.position = GroundedRestPoint.position;

            return;
        }

        if (State == HandState.Holding)
        {
            DrainWhileHolding();
            FollowHeldGrip();
        }
        else
        {
            // Recovery runs while aiming as well as resting.
            Stamina.RecoverHand(IsLeftHand, Time.deltaTime);
        }
    }

    /// <summary>
    /// The sprite changes only through here, and only on a real state change.
    /// </summary>
    private void SetState(HandState newState)
    {
        if (state == newState) return;

        state = newState;
        UpdateHandSprite();
    }

    public void MoveAim(Vector2 input)
    {
        if (State != HandState.Aiming) return;

        // Example: from origin (0,0), pushing Target to (2,0) with reach 1.55 clamps it back to
        // (1.55,0).
        Target.position += (Vector3)(input * AimSpeed * Time.deltaTime);

        Vector2 reachOrigin =
            Shoulder != null ? Shoulder.position : BodyAnchor.position;

        Vector2 toTarget =
            (Vector2)Target.position - reachOrigin;

        if (toTarget.magnitude > MaxArmReach)
        {
            Target.position =
                reachOrigin + toTarget.normalized * MaxArmReach;
        }
    }

    public void SetAimPosition(Vector3 worldPosition)
    {
        if (State != HandState.Aiming) return;

        Vector2 reachOrigin =
            Shoulder != null ? Shoulder.position : BodyAnchor.position;

        Vector2 toTarget =
            (Vector2)worldPosition - reachOrigin;

        if (toTarget.magnitude > MaxArmReach)
        {
            worldPosition =
                reachOrigin + toTarget.normalized * MaxArmReach;
        }

        Target.position = worldPosition;
    }

    /// <summary>
    /// Unlike ForceReleaseToRest, the hand stays aiming; if this leaves both hands free, the
    /// climber starts falling on its next update.
    /// </summary>
    public void Release()
    {
        _currentGrip = null;
        _currentGripData = null;

        SetState(HandState.Aiming);
    }

    public void TryGrab()
    {
        if (State != HandState.Aiming)
            return;

        // A successful pickup or ladder use consumes the grab; a failed one falls through to
        // grabbing rock.
        if (TryPickupItem())
            return;

        Collider2D hit = Physics2D.OverlapCircle(
            Target.position,
            GrabRadius,
            GripMask
        );

        // A collider on GripMask without a Grip component is treated like bare rock.
        if (hit != null && hit.TryGetComponent<Grip>(out Grip grip))
        {
            GrabGrip(grip);
        }
        else
        {
            GrabRawRock();
        }
    }

    private void GrabGrip(Grip grip)
    {
        // With the rope effect active the hold is free; otherwise a failed spend leaves the hand
        // aiming and nothing else happens.
        if (StatusEffects == null || !StatusEffects.RopeActive)
        {
            if (!Stamina.TrySpendCommon(grip.Data.AttachCostCommon))
                return;
        }

        AudioManager.Instance.PlaySFX("GrabStone");

        _currentGrip = grip;
        _currentGripData = grip.Data;

        // Snaps onto the hold's centre, which may be up to GrabRadius from the aim point.
        Target.position = grip.transform.position;

        // Set before StartClimbing so the climber's fall check sees this hand holding.
        SetState(HandState.Holding);
        
        if (Climber != null)
        {
            if (!Climber.IsClimbing)
            {
                Climber.StartClimbing();
            }

            // Runs even when already climbing, so every new hold can add a reach correction.
            Climber.RequestBodyIntoReach(this);
        }
    }

    private void GrabRawRock()
    {
        if (StatusEffects == null || !StatusEffects.RopeActive)
        {
            if (!Stamina.TrySpendCommon(RawRockData.AttachCostCommon))
                return;
        }

        AudioManager.Instance.PlaySFX("GrabStoneBetter");

        _currentGrip = null;
        _currentGripData = RawRockData;
        _rawRockWorldPosition = Target.position;

        SetState(HandState.Holding);
        
        if (Climber != null)
        {
            if (!Climber.IsClimbing)
            {
                Climber.StartClimbing();
            }

            Climber.RequestBodyIntoReach(this);
        }
    }
    
    private bool TryPickupItem()
    {
        Collider2D hit = Physics2D.OverlapCircle(
            Target.position,
            itemPickupRadius,
            itemMask
        );

        if (hit == null)
            return false;

        Debug.Log("Detected interactable: " + hit.name);

        VictoryTrigger victoryTrigger =
            hit.GetComponentInParent<VictoryTrigger>();

        if (victoryTrigger != null)
        {
            Debug.Log("Victory ladder detected.");
            return victoryTrigger.TryUse();
        }

        WorldItemPickup pickup =
            hit.GetComponentInParent<WorldItemPickup>();

        if (pickup == null)
            return false;


        // Items go to the PlayerItemController above this hand; without one nothing is picked up.
        PlayerItemController player =
            GetComponentInParent<PlayerItemController>();

        if (player == null)
            return false;

        bool picked = pickup.TryPickup(player);

        if (picked)
        {
            Debug.Log(
                $"Picked item with {(IsLeftHand ? "left" : "right")} hand."
            );
        }

        return picked;
    }

    /// <summary>
    /// Once hand stamina is at or below zero, Release puts the hand back into Aiming.
    /// </summary>
    private void DrainWhileHolding()
    {
        if (_currentGripData == null)
            return;

        bool staminaEmpty = Stamina.DrainHand(
            IsLeftHand,
            _currentGripData.HandDrainPerSecond * Time.deltaTime
        );

        if (staminaEmpty)
        {
            Release();
        }
    }

    private void FollowHeldGrip()
    {
        if (_currentGrip != null)
        {
            Target.position = _currentGrip.transform.position;
        }
        else
        {
            Target.position = _rawRockWorldPosition;
        }
    }
    
    /// <summary>
    /// Only bare-rock holds shift here, opposite to delta; Grip holds follow their transform in
    /// FollowHeldGrip.
    /// </summary>
    public void ApplyWorldDelta(Vector2 delta)
    {
        if (State != HandState.Holding) return;

        if (_currentGrip == null)
        {
            _rawRockWorldPosition -= (Vector3)delta;
            Target.position = _rawRockWorldPosition;
        }
    }

    public void StartGroundedAiming()
    {
        SetState(HandState.Aiming);
    }

    private void UpdateHandSprite()
    {
        if (handSpriteRenderer == null)
            return;

        if (closedHandSprite == null || openHandSprite == null)
            return;

        handSpriteRenderer.sprite =
            state == HandState.Holding
                ? closedHandSprite
                : openHandSprite;
    }
    
    /// <summary>
    /// Unlike Release, goes to Resting; used when a fall starts and when a checkpoint is reached.
    /// </summary>
    public void ForceReleaseToRest()
    {
        _currentGrip = null;
        _currentGripData = null;

        SetState(HandState.Resting);
    }
}
