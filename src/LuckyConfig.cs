/*
 * Draws the login reward by weight from a fixed pool and caches it in mRewardBean, so later calls,
 * and ChestAnimEvent, get the same reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class LuckyConfig
{
	public static List<RewardBean> sRewards = new List<RewardBean>();

	public static RewardBean mRewardBean;
	public static int sSumPercent = 0;
	
	public static RewardBean GetLuckyReward(bool hasOtherDialog) {

		// The pool is filled on the first call only; weights 35, 25, 15 and 5 pay 15, 25, 50 and
		// 75 coins.
		if (sRewards.Count == 0) {
			sRewards.Add(RewardBean.Create(string.Empty, RewardBean.KIND_COIN, 35, 15,0));
			sRewards.Add(RewardBean.Create(string.Empty, RewardBean.KIND_COIN, 25, 25,0));
			sRewards.Add(RewardBean.Create(string.Empty, RewardBean.KIND_COIN, 15, 50,0));
			sRewards.Add(RewardBean.Create(string.Empty, RewardBean.KIND_COIN, 5, 75,0));
		}
		if (mRewardBean != null) {
			return mRewardBean;
		}
		// Running sums give bounds 35, 60, 75, 80; Random.Range draws 0 to 79 and the first bound
		// above it wins.
		sSumPercent = 0;
		for (int i=0;i< sRewards.Count;i++)
		{
			sSumPercent = sRewards[i].mPercent + sSumPercent;
			sRewards[i].mRightPercent = sSumPercent;
		}

		int draw=Random.Range(0,sSumPercent);
		for(int i=0;i<sRewards.Count;i++){
			if (draw < sRewards[i].mRightPercent)
			{
				mRewardBean = sRewards[i];
				return mRewardBean;
			}
		}
		// Reached when the weights sum to 0: Random.Range(0, 0) returns 0 and no bound is above
		// it.
		mRewardBean=sRewards[0];
		return mRewardBean;
	}
}
