/*
 * Logs each climb delta that ClimberController raises; it subscribes when enabled and unsubscribes
 * when disabled, so no handler outlives the component.
 */
using UnityEngine;

public class ClimbDeltaDebug : MonoBehaviour
{
    public ClimberController ClimbCore;

    private void OnEnable()
    {
        ClimbCore.OnClimbDelta += HandleClimbDelta;
    }

    private void OnDisable()
    {
        ClimbCore.OnClimbDelta -= HandleClimbDelta;
    }

    private void HandleClimbDelta(Vector2 delta)
    {
        Debug.Log($"Climb delta: {delta}");
    }
}
