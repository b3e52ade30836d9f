/*
 * Drives the reward chest's follow-up UI: it swaps the pick-up text for an animated congratulation
 * text, then reveals the coin or discount reward held in LuckyConfig.mRewardBean, which must
 * already be drawn.
 */
using UnityEngine;

public class ChestAnimEvent : MonoBehaviour {
	public GameObject m_RewardCoin;
	public GameObject m_RewardDiscount;
	public GameObject m_TextPickUp;
	public GameObject m_TextCongratulation;

	public void ShowCongratulationText() {
		m_TextPickUp.SetActive(false);
		m_TextCongratulation.SetActive(true);

		UIAnimationManager.StartAnimation("login_reward_word", m_TextCongratulation.transform);
	}

	public void AfterChestOpen() {
		RewardBean rewardBean = LuckyConfig.mRewardBean;
		switch (rewardBean.mKind) {
			case RewardBean.KIND_COIN:
				m_RewardCoin.SetActive(true);
				SceneUtil.SetText(SceneUtil.FindChild(m_RewardCoin, "get_coin"), rewardBean.mCoinCount + string.Empty);
				break;
			case RewardBean.KIND_DISCOUNT:
				m_RewardDiscount.SetActive(true);
				break;
		}
	}
}
