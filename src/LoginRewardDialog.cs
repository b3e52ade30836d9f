/*
 * Daily login reward dialog with three closed chests. ShowLoginRewardDialog adds the dialog and
 * stores whether another dialog is shown; Start then draws the reward through LuckyConfig and
 * notes today's date. Clicking a chest opens it and hides the other two. Each collect button
 * records the claim date and discount flag in GameData, reports the claim and dismisses the
 * dialog; coins fly to the home coin icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class LoginRewardDialog : Dialog
{
	public GameObject m_chest1;
	public GameObject m_chest2;
	public GameObject m_chest3;

	public GameObject m_chestAll1;
	public GameObject m_chestAll2;
	public GameObject m_chestAll3;

	public Animator[] m_ChestAnimators;
	public GameObject[] m_ChestCloses;
	public GameObject m_AwingCoin;
	public GameObject m_CoinIcon;

	private string mCurrentTime;

	private RewardBean mRewardBean;
	public static bool mhasOtherDialog=false;
	private GameData mGameData;

	private bool mHasClick;

	void Start() {
		mGameData = GameData.GetInstance();
		mRewardBean = LuckyConfig.GetLuckyReward(mhasOtherDialog);

		int year = DateTime.Now.Year;
		int month = DateTime.Now.Month;
		int day = DateTime.Now.Day;
		// Month and day are zero-padded to two digits, so month 3 and day 5 give "-03-05".
		mCurrentTime = String.Format("{0:D}-{1:D2}-{2:D2}", year, month, day);
	}

	public static Dialog ShowLoginRewardDialog(GameMain gameMain,bool hasOtherDialog){

		GameObject prefab = ResourceManager.LoadPrefab("UIRes/LoginReward/LoginRewardDialog", false);
		Dialog dialog = gameMain.AddLayer(prefab) as Dialog;
		if (dialog == null) {
			return null;
		}
		dialog.m_GameMain = gameMain;
		// Set after AddLayer, before Unity calls Start, which reads it.
		mhasOtherDialog=hasOtherDialog;
		return dialog;
	}

	public override void OnClick(GameObject go) {
		switch (go.name) {
			case "chest_close_1":
				ClickChest(mRewardBean.mKind,0, m_chest1);
				break;
			case "chest_close_2":
				ClickChest(mRewardBean.mKind, 1, m_chest2);
				break;
			case "chest_close_3":
				ClickChest(mRewardBean.mKind, 2, m_chest3);
				break;
			case "collect_coin":
				ClickCollectCoin(go);
				Dissmiss();
				break;
			case "collect_discount":
				ClickCollectDiscount();
				AppUtils.Upload101("word_login_award",string.Empty,string.Empty,5,true);
				Dissmiss();
				break;
		}
	}

	void ClickChest(int kind,int selectedChestIndex, GameObject selectedChest) {
		// Only the first chest click is handled; later ones return here.
		if (mHasClick) {
			return;
		}
		mHasClick= true;

		m_ChestCloses[0].GetComponent<Button>().onClick = null;
		m_ChestCloses[1].GetComponent<Button>().onClick = null;
		m_ChestCloses[2].GetComponent<Button>().onClick = null;

		AppUtils.Upload101WithEntrance ("word_login_show",string.Empty,(selectedChestIndex+1)+string.Empty);

		for (int i = 0; i < m_ChestAnimators.Length; i++) {
			if (selectedChestIndex != i) {
				m_ChestAnimators[i].SetBool("DisappearChest", true);
			}
		}

		// A discount reward replaces the chest's coin icon with the hint card sprite.
		if(kind==RewardBean.KIND_DISCOUNT){
			Sprite cutCard=ResourceManager.LoadSprite("UIRes/LoginReward/chest/icon_hint_daily",true);
			GameObject icon=SceneUtil.FindChild(selectedChest,"icon_coin");
			SpriteRenderer spriteRender=icon.GetComponent<SpriteRenderer>();
			spriteRender.sprite=cutCard;
		}

		// The chosen chest slides to the middle chest's spot over 0.3 s after a 0.05 s delay, then
		// opens; the middle chest is already there and opens at once.
		Vector2 from = selectedChest.transform.localPosition;
		Vector2 to = m_chest2.transform.localPosition;
		if (from == to) {
			m_ChestAnimators[selectedChestIndex].SetBool("OpenChest", true);
		} else {
			TranslateAnimation anim = new TranslateAnimation(from.x, from.y, to.x, to.y);
			anim.duration = 0.3f;
			anim.startDelay = 0.05f;
			anim.Start(selectedChest);
			anim.endListener = (endedAnim) => {
				m_ChestAnimators[selectedChestIndex].SetBool("OpenChest", true);
			};
		}
	}

	private void ClickCollectCoin(GameObject go) {
		mGameData.SetString("last_login_reward_time", mCurrentTime);
		mGameData.SetBool("has_discount", false);

		GameObject target = SceneUtil.FindChild(GameObject.Find("Home"), "coin_icon");

		CoinUtil.PlayAwingCoinAnim(go, target, m_AwingCoin, mRewardBean.mCoinCount,OnAwingCoinReach,AwingCoinController.AWING_COIN_LAYER_HOME);

		// Coin amounts 15, 25, 50 and 75 map to report codes 1 to 4; the discount claim reports 5
		// in OnClick.
		switch(mRewardBean.mCoinCount){
			case 15:
				AppUtils.Upload101("word_login_award",string.Empty,string.Empty,1,true);
				break;
			case 25:
				AppUtils.Upload101("word_login_award",string.Empty,string.Empty,2,true);
				break;
			case 50:
				AppUtils.Upload101("word_login_award",string.Empty,string.Empty,3,true);
				break;
			case 75:
				AppUtils.Upload101("word_login_award",string.Empty,string.Empty,4,true);
				break;
			default:
				break;
		}
		
	}

	private void ClickCollectDiscount() {
		mGameData.SetString("last_login_reward_time", mCurrentTime);
		mGameData.SetBool("has_discount", true);
		// The discount start is stored as DateTime.Now.ToString(), in the current culture's
		// format.
		mGameData.SetString("discount_end_time", DateTime.Now.ToString());

	}

	private void OnAwingCoinReach(bool playSound,int entrance,bool lastCoin){
		// Only coins flown to the home layer count; each arrival adds one coin and updates
		// coin_text.
		if(entrance!=AwingCoinController.AWING_COIN_LAYER_HOME){
			return;
		}
		CoinUtil.AddCoin (1,playSound,GameObject.Find("coin_text").GetComponent<Text>());
	}
}
