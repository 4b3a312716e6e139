/*
 * Shows or hides each backpack item slot icon and its matching key bind icon by slot index, and
 * keeps one configured slot visible whatever is requested. Start hides every slot except that one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BackpackUIManager : MonoBehaviour
{
    [SerializeField]
    private List<Image> _itemSlotImage = new List<Image>();
    [SerializeField]
    private List<Image> _keyBindImage = new List<Image>(); // Key binds for each item slot, same order
    [SerializeField]
    private int _alwaysVisibleSlot = 3;

    void Start()
    {
        HideAllItems();
    }

    public void HideAllItems()
    {
        for (int i = 0; i < _itemSlotImage.Count; i++)
        {
            bool hasItem = (i == _alwaysVisibleSlot);
            UpdateItemInInventory(i, hasItem);
        }
    }

    /// <summary>
    /// Indices outside the slot list are ignored, and a key bind icon is updated only when one
    /// exists at that index and is not null.
    /// </summary>
    public void UpdateItemInInventory(int slot, bool hasItem)
    {
        if (slot < 0 || slot >= _itemSlotImage.Count)
        {
            return;
        }

        if (slot == _alwaysVisibleSlot)
        {
            hasItem = true;
        }

        _itemSlotImage[slot].gameObject.SetActive(hasItem);
        if (slot < _keyBindImage.Count && _keyBindImage[slot] != null)
        {
            _keyBindImage[slot].enabled = hasItem;
        }
    }
}
