/*
 * Keeps one persistent GiftUtil object that drives entrance timing and growth-gift unlocks for a
 * GiftEntranceController. Its GiftTimer coroutine polls registered listeners every 5 seconds,
 * rotating the entrance when due and refreshing countdown texts every 60 seconds. CheckGrowthGift
 * stamps growth-level start times as the player reaches level ids and opens the dialog through the
 * stored controller. GIFT_ENTRANCE_ORDER_LIST is the shared rotation: slot 0 is the promotional
 * entrance and slot 1 holds the level set by SetGrowthGiftId.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiftUtil : MonoBehaviour {

	private static GiftUtil sInstance;

	public const int GROWTH_GIFT_LV1_START_LEVEL_ID = 15;

	public const int GROWTH_GIFT_LV2_START_LEVEL_ID = 34;

	public const int GROWTH_GIFT_LV3_START_LEVEL_ID = 51;

	public const int ENTRANCE_INDEX_PROMOTIONAL = 0;

	public const int ENTRANCE_INDEX_GROWTH_1 = 1;
	
	public const int ENTRANCE_INDEX_GROWTH_2 = 2;
	
	public const int ENTRANCE_INDEX_GROWTH_3 = 3;

	public const int CHANGE_ENTRANCE_INTERVAL_TIME = 15;

	public const int CHANGE_TIME_TEXT_INTERVAL_TIME = 60;

	private static List<OnGiftEntranceUpdateListener> mGiftEntranceChangeListeners = new List<OnGiftEntranceUpdateListener>();

	private static GiftEntranceController mGiftEntranceController;

	/// <summary>
	/// Slot 1 starts at -1, which GetEntrancePrefab treats as nothing to show, until
	/// SetGrowthGiftId writes a level.
	/// </summary>
	public static int[] GIFT_ENTRANCE_ORDER_LIST = {
				ENTRANCE_INDEX_PROMOTIONAL,
				-1,
		};

	public int mNowEntranceIndex {
		get;set;
	}

	public void AddGiftListener(OnGiftEntranceUpdateListener deleg) {
		mGiftEntranceChangeListeners.Add(deleg);
	}

	public void RemoveGiftListener(OnGiftEntranceUpdateListener deleg) {
		mGiftEntranceChangeListeners.Remove (deleg);
	}

	/// <summary>
	/// AddComponent runs Awake immediately, which sets sInstance, so the first call returns the new
	/// object. A controller passed on a later call is kept only if none is held yet.
	/// </summary>
	public static GiftUtil getInstance(GiftEntranceController entranceController) {
		if (sInstance == null) {
			GameObject newOne = new GameObject("GiftUtil");
			newOne.AddComponent<GiftUtil>();
			if(entranceController != null) {
				mGiftEntranceController = entranceController;
			}
		}
		if (mGiftEntranceController == null && entranceController != null) {
			mGiftEntranceController = entranceController;
		}
		return sInstance;
	}
	
	public static GiftUtil getInstance() {
		return getInstance (null);
	}
	
	// Use this for initialization
	void Awake () {
		// A second GiftUtil component destroys itself, leaving one instance that survives scene
		// loads.
		if (sInstance == null) {
			sInstance = this;
			DontDestroyOnLoad(this);
		} else {
			Destroy( this );
		}
	}

	// Use this for initialization
	void Start () {
		StartCoroutine(GiftTimer());
	}

	/// GIFT更新入口条的计时器, 4个道具共用一个入口, 一定时间更新一次.
	private IEnumerator GiftTimer() {
		// Text refreshes are measured from the last refresh, and entrance changes use each
		// listener's own interval; both are only checked on the 5 s tick, so they fire up to 5 s
		// late.
		DateTime lastUpdateTimeText = DateTime.Now;
		while (true) {
			DateTime now = DateTime.Now;
			foreach (OnGiftEntranceUpdateListener deleg in mGiftEntranceChangeListeners) {
				if(deleg.CheckUpdateGiftEntranceInterval(now)) {
					deleg.OnUpdateGiftEntrance(true);
				}
			}
			DateTime changeTimeTextTime = lastUpdateTimeText.AddSeconds(CHANGE_TIME_TEXT_INTERVAL_TIME);
			if(changeTimeTextTime <= now) {
				foreach (OnGiftEntranceUpdateListener deleg in mGiftEntranceChangeListeners) {
					deleg.OnUpdateTimeText();
				}
				lastUpdateTimeText = DateTime.Now;
			}
			yield return new WaitForSeconds(5f);
		}
	}

	/// NGUI的dialog关闭时调用
	public void OnDialogClose() {
		// Passing false makes each listener re-check its current slot before moving on, so a
		// closed dialog's entrance is re-evaluated.
		foreach (OnGiftEntranceUpdateListener deleg in mGiftEntranceChangeListeners) {
			deleg.OnUpdateGiftEntrance(false);
		}
	}

	/// 检查是否需要弹出道具的展示框
	public void CheckGrowthGift(int levelId) {
		CheckGrowthGift (levelId, GROWTH_GIFT_LV3_START_LEVEL_ID, 3);
		CheckGrowthGift (levelId, GROWTH_GIFT_LV2_START_LEVEL_ID, 2);
		CheckGrowthGift (levelId, GROWTH_GIFT_LV1_START_LEVEL_ID, 1);
	}

	/// <summary>
	/// Builds the key by replacing the single "1" in the lv1 key with giftId. Once levelId reaches
	/// the threshold, the start time is stored only if missing, so the two-day window starts then;
	/// the dialog is considered only exactly at the threshold. Example: levelId 34 stores missing
	/// start times for levels 2 and 1 and may show level 2's dialog.
	/// </summary>
	private void CheckGrowthGift(int levelId, int giftStartLevelId, int giftId) {
		string starttimekey = "growth_gift_lv1_start_time".Replace ("1", "" + giftId);
		if (levelId >= giftStartLevelId) {
			DateTime dt = DateTime.Now;
			GameData instance = GameData.GetInstance();
			if (instance.GetString(starttimekey, string.Empty) == string.Empty) {
				instance.SetString (starttimekey, dt.ToString());
			} 
			if (levelId == giftStartLevelId && mGiftEntranceController != null) {
				if(CanShowGrowthGift(giftId)) {
					SetGrowthGiftId(giftId);
					ShowGrowthGiftDialog();
				}else{
					HideGrowthGiftDialog();
				}
			}
		}
	}

	/// 是否应该展示成长礼包: 未展示过, 未购买, 且在开始后2天内
	public bool CanShowGrowthGift(int giftId) {
		// A missing start time also returns false; the shown flag checked here is set by
		// GiftEntranceController.ShowGrowthGiftDialog.
		string shownkey = "growth_gift_lv1_dialog_shown".Replace ("1", "" + giftId);
		string starttimekey = "growth_gift_lv1_start_time".Replace ("1", "" + giftId);
		string buyedkey = "growth_gift_lv1_buyed".Replace ("1", "" + giftId);
		GameData instance = GameData.GetInstance();
		bool giftShown = instance.GetBool (shownkey, false);
		if (giftShown) {
			return false;
		}
		bool isBuyed = instance.GetBool (buyedkey, false);
		if (isBuyed) {
			return false;
		}
		string starttime = instance.GetString (starttimekey, string.Empty);
		if (starttime != string.Empty) {
			DateTime start = DateTime.Parse(starttime);
			DateTime end = DateTime.Parse (starttime);
			end = end.AddDays(2.0);
			DateTime now = DateTime.Now;
			return now.CompareTo(start)>=0 && now.CompareTo(end)<=0;
		}
		return false;
	}

	public void ShowPromotionalGiftDialog() {
		if (mGiftEntranceController != null) {
			mGiftEntranceController.ShowPromotionalGiftDialog();
		}
	}

	public void HidePromotionalGiftDialog() {
		if (mGiftEntranceController != null) {
			mGiftEntranceController.HidePromotionalGiftDialog();
		}
	}

	public void ShowGrowthGiftDialog() {
		if (mGiftEntranceController != null) {
			mGiftEntranceController.ShowGrowthGiftDialog ();
		}
	}

	public void HideGrowthGiftDialog() {
		if (mGiftEntranceController != null) {
			mGiftEntranceController.HideGroewthGiftDialog ();
		}
	}

	/// <summary>
	/// Unlike the Show/Hide wrappers, these two call the controller without a null check, so a
	/// controller must be registered first.
	/// </summary>
	public String GetGrowthGiftTimeText(bool isdialog) {
		return mGiftEntranceController.GetGrowthGiftTimeText (isdialog);
	}

	public String GetGrowthGiftTimeText(bool isdialog, int index) {
		return mGiftEntranceController.GetGrowthGiftTimeText (isdialog, index);
	}

	/// <summary>
	/// Writes a growth level (or -1 for none) into slot 1 of the shared rotation; OnShow and
	/// CheckGrowthGift call this before redrawing or showing the dialog.
	/// </summary>
	public void SetGrowthGiftId(int id) {
		GIFT_ENTRANCE_ORDER_LIST [1] = id;
	}

}
