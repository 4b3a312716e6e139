/*
 * Turns hand holds into body movement without moving the body itself: each climbing frame it emits
 * a step through OnClimbDelta for listeners to apply. A step either pays back a pending grab
 * correction, recorded by RequestBodyIntoReach when a new hold lies beyond arm reach, or pulls
 * toward the averaged offset of the holding hands from their rest spots. With no hand holding it
 * switches to Falling and emits upward OnFallDelta steps until the ground point meets the
 * checkpoint fixed at fall start. Arrival grounds the player, refills stamina and returns both
 * hands to rest.
 */
using UnityEngine;

public class ClimberController : MonoBehaviour
{
    [Header("Hands")]
    public HandController LeftHand;
    public HandController RightHand;

    [Header("Body")]
    public Transform BodyAnchor;

    [Header("Ideal hand positions")]
    public Vector2 LeftHandRestOffset = new Vector2(-0.6f, 1.1f);
    public Vector2 RightHandRestOffset = new Vector2(0.6f, 1.1f);

    [Header("Pulling")]
    public float PullSpeed = 4f;
    public float MaxDeltaPerFrame = 0.04f;

    [Header("Grab Correction")]
    public float GrabCorrectionSpeed = 6f;
    public float GrabCorrectionStopDistance = 0.02f;

    [Header("Falling")]
    public PlayerStatusEffects StatusEffects;
    public StaminaSystem Stamina;
    public float FallSpeed = 8f;
    public float FallDuration = 1.5f;
    /// <summary>
    /// Stays -1 until a fall starts, and is also what gets used if no listener answers
    /// RequestCurrentCheckpointIndex.
    /// </summary>
    private int _fallCheckpointIndex = -1;
    /// <summary>
    /// World offset still owed so a hold grabbed beyond reach ends within MaxArmReach; it grows
    /// with each over-reach, shrinks as Update pays it out, and takes priority over normal pulling.
    /// </summary>
    private Vector2 _pendingGrabCorrection;

    public PlayerMode Mode { get; private set; }

    public event System.Action<Vector2> OnClimbDelta;
    public event System.Action<Vector2> OnFallDelta;
    public event System.Action<int> OnCheckpointRespawn;
    public event System.Func<int> RequestCurrentCheckpointIndex;
    public event System.Func<int, float> RequestCheckpointHeight;
    public event System.Func<float> RequestPlayerGroundY;
    
    public PlayerItemController Items;

    public bool IsClimbing => Mode == PlayerMode.Climbing;
    public bool IsFalling => Mode == PlayerMode.Falling;

    private void Update()
    {
        if (Mode == PlayerMode.Falling)
        {
            UpdateFalling();
            return;
        }

        if (Mode != PlayerMode.Climbing) return;

        // Checked before any pulling so a frame with no held hand never emits a climb step.
        if (ShouldStartFalling())
        {
            StartFalling();
            return;
        }

        // 1. Нужно ли сначала досложить вторую руку до камня?
        if (_pendingGrabCorrection.sqrMagnitude > GrabCorrectionStopDistance * GrabCorrectionStopDistance)
        {
            // Pays out the debt at GrabCorrectionSpeed per second: 0.5 owed at speed 6 with 0.02 s
            // frames moves 0.12 per frame, so four frames leave 0.02, which is not above the stop
            // distance and stays stored.
            Vector2 grabStep = Vector2.ClampMagnitude(
                _pendingGrabCorrection,
                GrabCorrectionSpeed * Time.deltaTime
            );

            _pendingGrabCorrection -= grabStep;

            // ВАЖНО:
            // Здесь идёт медленный подтяг/довод к новому камню.
            OnClimbDelta?.Invoke(grabStep);
            return;
        }

        // 2. Обычный подъём и удержание уже существующей схватки
        Vector2 delta = CalculateClimbDelta();

        // Ignores offsets shorter than 0.01 so a body already near rest does not jitter.
        if (delta.sqrMagnitude > 0.0001f)
        {
            // Scales by PullSpeed per second, then caps the step: an offset of (0,1) at speed 4
            // and 0.016 s gives 0.064, clipped to 0.04.
            delta = Vector2.ClampMagnitude(
                delta * PullSpeed * Time.deltaTime,
                MaxDeltaPerFrame
            );

            OnClimbDelta?.Invoke(delta);
        }
    }

    public void StartClimbing()
    {
        Mode = PlayerMode.Climbing;
        if (Items != null)
        {
            // Starting to climb ends a rest on the odsedka.
            Items.CancelOdsedka();
        }
    }

    public void StopClimbing()
    {
        Mode = PlayerMode.Grounded;
    }

    private bool ShouldStartFalling()
    {
        // While StatusEffects forbids falling, the climber stays in Climbing even with both hands
        // free.
        if (StatusEffects != null && !StatusEffects.CanFall()) return false;
        return !LeftHand.IsHolding && !RightHand.IsHolding;
    }

    public void StartFalling()
    {
        Mode = PlayerMode.Falling;

        // The target checkpoint is fixed here; UpdateFalling keeps asking for this index while the
        // world scrolls.
        _fallCheckpointIndex =
            RequestCurrentCheckpointIndex != null
                ? RequestCurrentCheckpointIndex.Invoke()
                : -1;

        // A correction still owed to a released hold is dropped with it.
        _pendingGrabCorrection = Vector2.zero;

        LeftHand.ForceReleaseToRest();
        RightHand.ForceReleaseToRest();
        Debug.Log($"Started falling to checkpoint index: {_fallCheckpointIndex}"); 
    }

    private void UpdateFalling()
    {
        float checkpointHeight =
            RequestCheckpointHeight != null
                ? RequestCheckpointHeight.Invoke(_fallCheckpointIndex)
                : float.NaN;

        float playerGroundY =
            RequestPlayerGroundY != null
                ? RequestPlayerGroundY.Invoke()
                : 0f;

        if (float.IsNaN(checkpointHeight))
        {
            RespawnAtCheckpoint();
            return;
        }

        // Positive while the checkpoint is below the ground point; a checkpoint within 0.02 of it,
        // or above it, ends the fall at once, as does a NaN height, which includes the no-listener
        // case.
        float distanceToCheckpoint = playerGroundY - checkpointHeight;

        if (distanceToCheckpoint <= 0.02f)
        {
            RespawnAtCheckpoint();
            return;
        }

        // Capped by the remaining gap so the last step lands on it: ground 0 and checkpoint -3
        // give steps of 0.128 at speed 8 and 0.016 s, then a final partial step, then respawn on
        // the next frame.
        float deltaStep = Mathf.Min(
            FallSpeed * Time.deltaTime,
            distanceToCheckpoint
        );

        Vector2 delta = Vector2.up * deltaStep;

        OnFallDelta?.Invoke(delta);
    }

    private void RespawnAtCheckpoint()
    {
        ReachCheckpoint();

        OnCheckpointRespawn?.Invoke(_fallCheckpointIndex);
    }

    public void ReachCheckpoint()
    {
        Mode = PlayerMode.Grounded;

        if (Stamina != null)
        {
            Stamina.RefillStamina();
        }

        LeftHand.ForceReleaseToRest();
        RightHand.ForceReleaseToRest();
    }
    
    /// <summary>
    /// Called after a hand takes a hold; it only records the shortfall, which Update pays out
    /// later.
    /// </summary>
    public void RequestBodyIntoReach(HandController hand)
    {
        if (hand == null) return;
        if (hand.Shoulder == null) return;

        Vector2 shoulderPos = hand.Shoulder.position;
        Vector2 grabPos = hand.Target.position;

        Vector2 fromShoulderToGrab = grabPos - shoulderPos;

        if (fromShoulderToGrab.magnitude <= hand.MaxArmReach)
            return;

        // Ближняя точка внутри достигаемой зоны руки
        Vector2 reachablePoint =
            shoulderPos +
            fromShoulderToGrab.normalized * hand.MaxArmReach;

        // Насколько сейчас каменная схватка дальше, чем рука может дотянуться
        Vector2 missingGrabCorrection = grabPos - reachablePoint;

        // Example: shoulder (0,0), hold (0,2) and reach 1.55 give reachable point (0,1.55), so
        // (0,0.45) is added; several over-reaches add up.
        _pendingGrabCorrection += missingGrabCorrection;
    }

    /// <summary>
    /// Averages over holding hands only; a positive y means the hands sit above where the body
    /// wants them, so the result points where the body should move.
    /// </summary>
    private Vector2 CalculateClimbDelta()
    {
        Vector2 delta = Vector2.zero;
        int count = 0;

        if (LeftHand.IsHolding)
        {
            Vector2 idealLeft =
                (Vector2)BodyAnchor.position + LeftHandRestOffset;

            delta += (Vector2)LeftHand.Target.position - idealLeft;
            count++;
        }

        if (RightHand.IsHolding)
        {
            Vector2 idealRight =
                (Vector2)BodyAnchor.position + RightHandRestOffset;

            delta += (Vector2)RightHand.Target.position - idealRight;
            count++;
        }

        if (count == 0)
            return Vector2.zero;

        // Example: offsets (0.2,1.0) and (0,0.6) average to (0.1,0.8), and the x damping leaves
        // (0.035,0.8).
        delta /= count;

        // Уменьшаем боковое соскальзывание.
        delta.x *= 0.35f;

        return delta;
    }
}
