/// <summary>
/// The daily gift slot the menus hold: DailyGiftItem under its BFF name, with the gift enum
/// DailyGiftBFF (E_SMALL_LOTTERY=0, E_BIG_LOTTERY=1, E_DOLLARS=2, E_AIR_SUPPORT=3).
/// </summary>
public class DailyGiftItemBFF : DailyGiftItem
{
}
