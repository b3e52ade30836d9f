/// <summary>
/// Holds one reward option: kind, coin count, discount, weight, and the running-sum upper bound
/// LuckyConfig fills in for the weighted draw.
/// </summary>
public class RewardBean
{
	public const int KIND_COIN = 0;
	public const int KIND_DISCOUNT = 1;

	public string mName;
	public int mCoinCount;
	public int mDiscount;
	public int mPercent;
	public int mKind;
	public int mRightPercent;//区间上线

	public static RewardBean Create(string name,int kind,int percent, int coinCount, int discount)
	{
		RewardBean bean = new RewardBean();
		bean.mName = name;
		bean.mKind = kind;
		bean.mPercent = percent;
		bean.mCoinCount = coinCount;
		bean.mDiscount = discount;
		return bean;
	}
}
