/*
 * Keeps the player's item counts and applies each item's effect on stamina, climbing or status
 * flags, and mirrors every change into the backpack UI through InventoryUIController. GetSlot maps
 * items to fixed UI slots 0 to 4. The helmet has no count: picking it up activates it at once, and
 * its presence is the HelmetActive flag in PlayerStatusEffects, which is cleared when a hazard
 * consumes it. TryUseItem handles manual use: it checks HasItem, spends one, runs UseItem and
 * refreshes the slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerItemController : MonoBehaviour
{
    /// <summary>
    /// Only non-helmet types get entries here; a missing key counts as zero.
    /// </summary>
    private readonly Dictionary<ItemType, int> ItemCounts = new Dictionary<ItemType, int>();

    [Header("References")]
    public StaminaSystem StaminaSystem;
    public PlayerStatusEffects StatusEffects;
    public ClimberController ClimberController;
    
    [Header("Hands")]
    public HandController LeftHand;
    public HandController RightHand;

    [Header("Magnesium")]
    public float magnesiumCommonRestore = 25f;

    [Header("Tycinka")]
    public float tycinkaMaxCommonIncrease = 25f;

    [Header("Odsedka")]
    public float OdsedkaDuration = 5f;
    public float OdsedkaCommonRegenPerSecond = 12f;
    [SerializeField] private bool _startWithAllItems = true;

    [Header("Lano")]
    public float CurrentHeight;
    public float LastCheckpointHeight;

    private Coroutine _odsedkaRoutine;

    private void Reset()
    {
        StaminaSystem = GetComponent<StaminaSystem>();
        StatusEffects = GetComponent<PlayerStatusEffects>();
        ClimberController = GetComponent<ClimberController>();
    }

    private IEnumerator Start()
    {
        // Waiting one frame lets every other component's Start run first, including
        // BackpackSpriteDisplay hiding its slots, so these grants stay visible.
        yield return null;

        if (_startWithAllItems)
        {
            AddItem(ItemType.Magnesium);
            AddItem(ItemType.Odsedka);
            AddItem(ItemType.Tycinka);
            AddItem(ItemType.Helma);
        }
    }

    public void AddItem(ItemType type)
    {
        if (type == ItemType.Helma)
        {
            // A picked-up helmet is worn at once and is never counted, so HasItem reads the status
            // flag instead.
            UseItem(ItemType.Helma);
            int helmetSlot = GetSlot(ItemType.Helma);
            if (helmetSlot >= 0 && InventoryUIController.Instance != null)
            {
                InventoryUIController.Instance.UpdateItemInInventory(helmetSlot, true);
            }
            Debug.Log("Helmet picked up and activated.");
            return;
        }

        if (!ItemCounts.ContainsKey(type))
        {
            ItemCounts[type] = 0;
        }

        ItemCounts[type]++;

        int slot = GetSlot(type);
        AudioManager.Instance.PlaySFX("ItemCollect");
        if (slot >= 0 && InventoryUIController.Instance != null)
        {
            InventoryUIController.Instance.UpdateItemInInventory(slot, true);
        }

        Debug.Log($"Picked up {type}. Count: {ItemCounts[type]}");
    }

    /// <summary>
    /// Fixed slot order in the backpack UI; any type without a slot returns -1, and callers then
    /// skip the UI update.
    /// </summary>
    private int GetSlot(ItemType type)
    {
        switch (type)
        {
            case ItemType.Magnesium: return 0;
            case ItemType.Odsedka: return 1;
            case ItemType.Tycinka: return 2;
            case ItemType.Lano: return 3;
            case ItemType.Helma: return 4;
            default: return -1;
        }
    }

    public bool HasItem(ItemType type)
    {
        if (type == ItemType.Helma)
        {
            return StatusEffects != null && StatusEffects.HelmetActive;
        }

        return ItemCounts.ContainsKey(type) && ItemCounts[type] > 0;
    }

    public bool TryUseItem(ItemType type)
    {
        if (!HasItem(type))
        {
            Debug.Log($"No {type} available.");
            return false;
        }

        // Non-helmet counts here must be above 0 because HasItem checked it; the helmet has no
        // count.
        if (type != ItemType.Helma)
            ItemCounts[type]--;

        // Lano also goes through here as a counted item, so it can be used only after an
        // AddItem(ItemType.Lano).
        UseItem(type);

        AudioManager.Instance.PlaySFX("ItemUse");

        int slot = GetSlot(type);
        if (slot >= 0)
        {
            // Refreshes with HasItem after the decrement, so using the last Magnesium (count 1 to
            // 0) hides slot 0.
            InventoryUIController.Instance.UpdateItemInInventory(slot, HasItem(type));
        }

        return true;
    }

    public void UseItem(ItemType type)
    {
        switch (type)
        {
            case ItemType.Magnesium:
                UseMagnesium();
                break;

            case ItemType.Odsedka:
                UseOdsedka();
                break;

            case ItemType.Tycinka:
                UseTycinka();
                break;
            case ItemType.Lano:
                UseLano();
                break;
            case ItemType.Helma:
                UseHelma();
                break;
        }
    }

    private void UseMagnesium()
    {
        StaminaSystem.RestoreCommon(magnesiumCommonRestore);
        StaminaSystem.RefillHands();

        Debug.Log("Magnesium used: restored common stamina and full hand stamina.");
    }

    private void UseOdsedka()
    {
        // A second use restarts the rest with a full duration instead of running two timers.
        if (_odsedkaRoutine != null)
        {
            StopCoroutine(_odsedkaRoutine);
        }

        // Climbing stops and both hands let go, so during the rest the player holds no grips;
        // PlayerStatusEffects.CanFall returns false while the flag is set.
        if (ClimberController != null)
            ClimberController.StopClimbing();

        _odsedkaRoutine = StartCoroutine(OdsedkaRoutine());
        StatusEffects.OdsedkaActive = true;
        LeftHand.Release();
        RightHand.Release();
        Debug.Log("Odsedka active: player can rest without falling");
    }
    private IEnumerator OdsedkaRoutine()
    {
        StatusEffects.OdsedkaActive = true;
        LeftHand.Release();
        RightHand.Release();
        
        // The rest lasts OdsedkaDuration seconds, or until CancelOdsedka stops it.
        float elapsed = 0f;
        // Regeneration scales with frame time, so the defaults restore about 12 × 5 = 60 common
        // stamina over a full rest.
        while (StatusEffects.OdsedkaActive && elapsed < OdsedkaDuration)
        {
            StaminaSystem.RestoreCommon(OdsedkaCommonRegenPerSecond * Time.deltaTime);
            elapsed += Time.deltaTime;
            yield return null;
        }

        // Clearing the handle lets the next UseOdsedka skip StopCoroutine.
        StatusEffects.OdsedkaActive = false;
        _odsedkaRoutine = null;
    }

    public void CancelOdsedka()
    {
        if (StatusEffects != null)
        {
            StatusEffects.OdsedkaActive = false;
        }

        // Stopping the routine ends it at once and skips its own cleanup, so the handle is cleared
        // here instead.
        if (_odsedkaRoutine != null)
        {
            StopCoroutine(_odsedkaRoutine);
            _odsedkaRoutine = null;
        }

        Debug.Log("Odsedka cancelled.");
    }
    private void UseTycinka()
    {
        // Raises only the maximum; current stamina is not refilled to it.
        StaminaSystem.IncreaseMaxCommonStamina(tycinkaMaxCommonIncrease, false);

        Debug.Log("Tycinka used: increased max common stamina.");
    }
    /// <summary>
    /// The rope's span is copied from CurrentHeight and LastCheckpointHeight at the moment of use;
    /// later changes to those fields do not move it.
    /// </summary>
    private void UseLano()
    {
        StatusEffects.RopeActive = true;

        StatusEffects.RopeTopHeight = CurrentHeight;
        StatusEffects.RopeBottomHeight = LastCheckpointHeight;

        Debug.Log($"Lano active from {StatusEffects.RopeBottomHeight} to {StatusEffects.RopeTopHeight}");
    }
    private void UseHelma()
    {
        StatusEffects.HelmetActive = true;

        Debug.Log("Helma active: player is immune to hazards");
    }

    /// <summary>
    /// Updates the UI only; FallingDangerScript has already cleared HelmetActive through
    /// TryConsumeHelmet before calling this.
    /// </summary>
    public void OnHelmetConsumed()
    {
        int helmetSlot = GetSlot(ItemType.Helma);
        if (helmetSlot >= 0 && InventoryUIController.Instance != null)
        {
            InventoryUIController.Instance.UpdateItemInInventory(helmetSlot, false);
        }
        Debug.Log("Helmet consumed and removed from backpack.");
    }
}
