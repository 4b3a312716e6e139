/*
 * An item in the world that gives its type to a PlayerItemController once.
 */
using UnityEngine;

public class WorldItemPickup : MonoBehaviour
{
    public ItemType ItemType;

    [Header("Pickup")]
    public bool HideOnPickup = true;

    private bool PickedUp = false;

    public bool TryPickup(PlayerItemController itemController)
    {
        if (PickedUp) return false;
        if (itemController == null) return false;

        // Holding any of that type blocks the pickup, so a pickup only ever moves a count from
        // zero to one.
        if (itemController.HasItem(ItemType))
        {
            Debug.Log($"Player already has {ItemType}, pickup ignored.");
            return false;
        }

        PickedUp = true;
        itemController.AddItem(ItemType);

        if (HideOnPickup)
            gameObject.SetActive(false);
        return true;
    }
}
