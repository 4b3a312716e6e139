/*
 * Binds five input actions to the player's items. The first three call
 * PlayerItemController.TryUseItem for Magnesium, Odsedka and Tycinka; the fourth and fifth only
 * log a message. Each action is enabled and subscribed while this component is enabled, and is
 * unsubscribed and disabled when it is disabled.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ItemsUseInput : MonoBehaviour
{
    [Header("References")]
    public PlayerItemController Items;

    [Header("Input Actions")]
    public InputActionReference UseItem1;
    public InputActionReference UseItem2;
    public InputActionReference UseItem3;
    public InputActionReference UseItem4;
    public InputActionReference UseItem5;

    private void Awake()
    {
        // Falls back to a PlayerItemController on the same GameObject when none is assigned.
        if (Items == null)
            Items = GetComponent<PlayerItemController>();
    }

    private void OnEnable()
    {
        EnableAction(UseItem1, OnUseItem1);
        EnableAction(UseItem2, OnUseItem2);
        EnableAction(UseItem3, OnUseItem3);
        EnableAction(UseItem4, OnUseItem4);
        EnableAction(UseItem5, OnUseItem5);
    }

    private void OnDisable()
    {
        DisableAction(UseItem1, OnUseItem1);
        DisableAction(UseItem2, OnUseItem2);
        DisableAction(UseItem3, OnUseItem3);
        DisableAction(UseItem4, OnUseItem4);
        DisableAction(UseItem5, OnUseItem5);
    }

    private void EnableAction(InputActionReference actionRef, System.Action<InputAction.CallbackContext> callback)
    {
        // Unassigned actions are skipped, so any subset of the five can be bound.
        if (actionRef == null) return;
        actionRef.action.Enable();
        actionRef.action.performed += callback;
    }

    private void DisableAction(InputActionReference actionRef, System.Action<InputAction.CallbackContext> callback)
    {
        if (actionRef == null) return;
        // Passing the same method group removes the handler that EnableAction added.
        actionRef.action.performed -= callback;
        actionRef.action.Disable();
    }

    private void OnUseItem1(InputAction.CallbackContext context)
    {
        Items.TryUseItem(ItemType.Magnesium);
    }

    private void OnUseItem2(InputAction.CallbackContext context)
    {
        Items.TryUseItem(ItemType.Odsedka);
    }

    private void OnUseItem3(InputAction.CallbackContext context)
    {
        Items.TryUseItem(ItemType.Tycinka);
    }

    private void OnUseItem4(InputAction.CallbackContext context)
    {
        Debug.Log("Lano is only visual and cannot be used.");
    }

    private void OnUseItem5(InputAction.CallbackContext context)
    {
        Debug.Log("Helmet is passive and cannot be manually used.");
    }
}
