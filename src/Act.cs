/// <summary>
/// The treatment numbers that index gameToolUnlock and PayMgr.nextServices.
/// </summary>
public enum Act
{
    FeetSkin,
    Acne,
    Scrach,
    Cupping,
    Moxibustion
}
