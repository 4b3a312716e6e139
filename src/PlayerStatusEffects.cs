/*
 * Holds the player's active item effects as flags that other components read and change.
 */
using UnityEngine;

public class PlayerStatusEffects : MonoBehaviour
{
    [Header("Odsedka")]
    public bool OdsedkaActive = false;

    [Header("Lano")]
    public bool RopeActive = false;
    public float RopeTopHeight;
    public float RopeBottomHeight;

    [Header("Helma")]
    public bool HelmetActive = false;

    public bool CanFall()
    {
        // Either a rest or an active rope prevents falling.
        if (OdsedkaActive) return false;

        if (RopeActive) return false;

        return true;
    }

    public bool HasHazardImmunity()
    {
        return HelmetActive;
    }

    public bool TryConsumeHelmet()
    {
        // One hit per helmet: the call returns true once and clears the flag.
        if (!HelmetActive) return false;
        HelmetActive = false;
        return true;
    }
}
