/// <summary>
/// In backpack slot order, see PlayerItemController.GetSlot.
/// </summary>
public enum ItemType
{
    Magnesium,
    Odsedka,
    Tycinka,
    Lano,
    Helma
}
