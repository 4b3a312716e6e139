/*
 * Keeps one common stamina pool, spent to take holds, and a pool per hand, drained while that hand
 * holds and recovered at a fixed rate otherwise. Recovery, restoring and damage clamp to their
 * bounds; hand drain does not.
 */
using UnityEngine;

public class StaminaSystem : SingletonClass<StaminaSystem>
{
    [Header("Common Stamina")]
    public float MaxCommonStamina = 100f;
    public float CommonStamina = 100f;

    [Header("Hand Stamina")]
    public float MaxLeftHandStamina = 100f;
    public float LeftHandStamina = 100f;

    public float MaxRightHandStamina = 100f;
    public float RightHandStamina = 100f;

    [Header("Recovery")]
    public float HandRecoveryPerSecond = 8f;
    [Header("Grip Data")]
    public GripData RawRockGripData;
    
    public bool TrySpendCommon(float amount)
    {
        // Spending exactly what remains succeeds and leaves 0; a shortfall spends nothing and
        // plays a sound.
        if (CommonStamina < amount)
        {
            AudioManager.Instance.PlaySFX("NoStamina");
            return false;
        }

        CommonStamina -= amount;
        return true;
    }

    /// <summary>
    /// Returns true once the hand is at or below zero; the value may go negative, and recovery then
    /// starts from there.
    /// </summary>
    public bool DrainHand(bool leftHand, float amount)
    {
        if (leftHand)
        {
            LeftHandStamina -= amount;
            return LeftHandStamina <= 0f;
        }
        else
        {
            RightHandStamina -= amount;
            return RightHandStamina <= 0f;
        }
    }

    public void RecoverHand(bool leftHand, float deltaTime)
    {
        if (leftHand)
        {
            LeftHandStamina = Mathf.Min(
                MaxLeftHandStamina,
                LeftHandStamina + HandRecoveryPerSecond * deltaTime
            );
        }
        else
        {
            RightHandStamina = Mathf.Min(
                MaxRightHandStamina,
                RightHandStamina + HandRecoveryPerSecond * deltaTime
            );
        }
    }
    
    public void RestoreCommon(float amount)
    {
        CommonStamina = Mathf.Min(
            MaxCommonStamina,
            CommonStamina + amount
        );
    }
    public void RefillStamina()
    {
        CommonStamina = MaxCommonStamina;
        LeftHandStamina = MaxLeftHandStamina;
        RightHandStamina = MaxRightHandStamina;
    }
    
    public void RefillHands()
    {
        LeftHandStamina = MaxLeftHandStamina;
        RightHandStamina = MaxRightHandStamina;
    }
    
    /// <summary>
    /// percent is a fraction of the maximum: 0.25 with a maximum of 100 removes 25, never going
    /// below 0.
    /// </summary>
    public void DamageCommonPercent(float percent)
    {
        float damage = MaxCommonStamina * percent;

        CommonStamina = Mathf.Max(0f, CommonStamina - damage);

        Debug.Log($"Common stamina damaged by {damage}. Current: {CommonStamina}");
    }
    
    /// <summary>
    /// By default also fills the pool to the new maximum; otherwise the current value stays.
    /// </summary>
    public void IncreaseMaxCommonStamina(float amount, bool refillToNewMax = true)
    {
        MaxCommonStamina += amount;

        if (refillToNewMax)
        {
            CommonStamina = MaxCommonStamina;
        }
    }
}
