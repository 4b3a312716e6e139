/*
 * One-shot ladder trigger: the first TryUse starts the victory comic and reports success so the
 * grabbing hand stops there; every later call returns false.
 */
using UnityEngine;

public class VictoryTrigger : MonoBehaviour
{
    private bool _triggered;

    public bool TryUse()
    {
        if (_triggered)
            return false;

        _triggered = true;
        Debug.Log("Ladder grabbed → starting victory sequence.");
        VictoryComicSequenceController controller = FindFirstObjectByType<VictoryComicSequenceController>();
        if (controller == null)
        {
            Debug.LogWarning("No VictoryComicSequenceController found in scene.");
            return false;
        }

        controller.PlayVictorySequence();
        return true; // signal grab succeeded
    }
}
