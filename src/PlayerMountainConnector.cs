/*
 * Links ClimberController to MountainMapManager so the player stays put while the mountain
 * scrolls. While enabled it subscribes to the climber's events, passing climb and fall steps to
 * MoveElements with matching shifts of bare-rock holds, and answers checkpoint queries from the
 * map. Each climbing frame it checks whether the ground point sits within tolerance of the
 * checkpoint under the player, and if so snaps that checkpoint to the ground point's Y and grounds
 * the climber.
 */
using UnityEngine;

public class PlayerMountainConnector : MonoBehaviour
{
    public ClimberController PlayerController;
    public HandController LeftHand;
    public HandController RightHand;
    public Transform PlayerGroundPoint;
    public float CheckpointReachTolerance = 0.15f;

    /// <summary>
    /// -999 matches no real index, so the first checkpoint found counts; the same index is not
    /// reached again until another one is.
    /// </summary>
    private int _lastReachedCheckpoint = -999;


    [Header("Movement")]
    public bool InvertDelta = true;
    public float MovementMultiplier = 1f;

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, filling in the climber
    /// from this object.
    /// </summary>
    private void Reset()
    {
        PlayerController = GetComponent<ClimberController>();
    }

    private void OnEnable()
    {
        if (PlayerController != null)
        {
            PlayerController.OnClimbDelta += HandleClimbDelta;
            PlayerController.OnFallDelta += HandleFallDelta;

            PlayerController.RequestCurrentCheckpointIndex += GetCurrentCheckpointIndex;
            PlayerController.OnCheckpointRespawn += HandleCheckpointRespawn;
            PlayerController.RequestCheckpointHeight += GetCheckpointHeight;
            PlayerController.RequestPlayerGroundY += GetPlayerGroundY;
        }
    }

    private void OnDisable()
    {
        if (PlayerController != null)
        {
            PlayerController.OnClimbDelta -= HandleClimbDelta;
            PlayerController.OnFallDelta -= HandleFallDelta;

            PlayerController.RequestCurrentCheckpointIndex -= GetCurrentCheckpointIndex;
            PlayerController.OnCheckpointRespawn -= HandleCheckpointRespawn;
            PlayerController.RequestCheckpointHeight -= GetCheckpointHeight;
            PlayerController.RequestPlayerGroundY -= GetPlayerGroundY;
        }
    }
    
    private void Update()
    {
        CheckCheckpointReached();
    }
    private void CheckCheckpointReached()
    {
        if (PlayerController == null)
            return;
        if (!PlayerController.IsClimbing)
            return;

        int underPlayerIndex =
            MountainMapManager.Instance
                .GetCheckpointUnderPlayerIndex();

        // A negative index means no checkpoint under the player.
        if (underPlayerIndex < 0)
            return;

        float checkpointHeight =
            MountainMapManager.Instance
                .GetCheckpointHeightByIndex(underPlayerIndex);

        float heightError =
            Mathf.Abs(checkpointHeight - PlayerGroundPoint.position.y);

        bool closeEnough =
            heightError <= CheckpointReachTolerance;

        if (closeEnough && underPlayerIndex != _lastReachedCheckpoint)
        {
            ReachCheckpoint(underPlayerIndex);
        }
    }
    
    private void ReachCheckpoint(int checkpointIndex)
    {
        _lastReachedCheckpoint = checkpointIndex;
        
        // Aligns the checkpoint with the ground point before grounding, absorbing up to
        // CheckpointReachTolerance of height error.
        MountainMapManager.Instance
            .MoveCheckpointToScreenY(
                checkpointIndex,
                PlayerGroundPoint.position.y
            );
        
        PlayerController.ReachCheckpoint();

        Debug.Log($"Reached checkpoint {checkpointIndex}");
    }

    private void HandleClimbDelta(Vector2 delta)
    {
        // With InvertDelta on, a climber step of (0,0.04) becomes (0,-0.04): the body pulling up
        // means the mountain moving down.
        Vector2 finalDelta = delta * MovementMultiplier;

        if (InvertDelta)
            finalDelta = -finalDelta;

        MountainMapManager.Instance.MoveElements(finalDelta);

        // ApplyWorldDelta subtracts its argument, so a bare-rock hold moves by finalDelta, the
        // same offset handed to MoveElements.
        LeftHand.ApplyWorldDelta(-finalDelta);
        RightHand.ApplyWorldDelta(-finalDelta);
    }
    
    private float GetCheckpointHeight(int checkpointIndex)
    {
        return MountainMapManager.Instance
            .GetCheckpointHeightByIndex(checkpointIndex);
    }

    private float GetPlayerGroundY()
    {
        return PlayerGroundPoint.position.y;
    }
    
    private void HandleFallDelta(Vector2 delta)
    {
        // Fall steps point up and pass as-is, without multiplier or inversion.
        MountainMapManager.Instance.MoveElements(delta);

        LeftHand.ApplyWorldDelta(-delta);
        RightHand.ApplyWorldDelta(-delta);
    }
    
    private int GetCurrentCheckpointIndex()
    {
        return MountainMapManager.Instance
            .GetCheckpointUnderPlayerIndex();
    }
    
    /// <summary>
    /// Same alignment as ReachCheckpoint, done after the climber has already grounded itself.
    /// </summary>
    private void HandleCheckpointRespawn(int checkpointIndex)
    {
        MountainMapManager.Instance
            .MoveCheckpointToScreenY(
                checkpointIndex,
                PlayerGroundPoint.position.y
            );
    }
}
