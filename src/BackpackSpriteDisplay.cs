/*
 * Shows or hides each backpack slot's item sprite and key-bind sprite, and starts with every slot
 * hidden except one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackpackSpriteDisplay : MonoBehaviour
{
   
    [SerializeField] private List<SpriteRenderer> ItemSlotSprites = new();
    [SerializeField] private List<SpriteRenderer> KeyBindSprites = new();
    [SerializeField] private int _alwaysVisibleSlot = 3;

    
    private void Start()
    {
        HideAllItems();
    }

   
    public void HideAllItems()
    {
        for (int i = 0; i < ItemSlotSprites.Count; i++)
        {
            // By default this is slot 3, which PlayerItemController maps to Lano, and it stays
            // visible.
            bool shouldBeVisible = (i == _alwaysVisibleSlot);
            UpdateItemInInventory(i, shouldBeVisible);
        }
    }

   
    public void UpdateItemInInventory(int slot, bool hasItem)
    {
        if (slot < 0 || slot >= ItemSlotSprites.Count) return;

      
        if (ItemSlotSprites[slot] != null)
            ItemSlotSprites[slot].enabled = hasItem;

        
        // The key-bind list may be shorter than the item list; missing or null entries are
        // skipped.
        if (slot < KeyBindSprites.Count && KeyBindSprites[slot] != null)
            KeyBindSprites[slot].enabled = hasItem;
    }
}
