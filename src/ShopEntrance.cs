/// <summary>
/// Where the shop was opened from, sent as the entrance of the "word_shop_enter" event.
/// </summary>
public enum ShopEntrance
{
    DailyChallengeEntrance = 5,
}
