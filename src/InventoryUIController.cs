using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends item slot changes to every registered display, skipping destroyed or empty entries.
/// </summary>
public class InventoryUIController : SingletonClass<InventoryUIController>
{
    [SerializeField] private List<BackpackUIManager> UiDisplays = new List<BackpackUIManager>();
    [SerializeField] private List<BackpackSpriteDisplay> SpriteDisplays = new List<BackpackSpriteDisplay>();

    public void UpdateItemInInventory(int slot, bool hasItem)
    {
        // Update all UI displays with the new item status
        foreach (var display in UiDisplays)
        {
            if (display != null)
            {
                display.UpdateItemInInventory(slot, hasItem);
            }
        }

        // Update all sprite displays with the new item status
        foreach (var display in SpriteDisplays)
        {
            if (display != null)
            {
                display.UpdateItemInInventory(slot, hasItem);
            }
        }
    }
}
