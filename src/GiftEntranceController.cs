/*
 * Drives one on-screen gift entrance that rotates between a promotional offer and the current
 * growth-gift level, and opens the matching purchase dialog when the entrance is tapped.
 * GiftUtil's timer calls CheckUpdateGiftEntranceInterval and OnUpdateGiftEntrance, which walk the
 * two-slot GiftUtil.GIFT_ENTRANCE_ORDER_LIST and use GetEntrancePrefab to find a slot that has
 * something to show. ChangePrefabCoroutine then swaps the instance with an out/in animation.
 * Growth-gift availability comes from GameData start times and bought flags checked against a
 * two-day window. Purchase and promotional-gift callbacks update that state and re-run the
 * rotation, all sharing mCurGiftId, mEntranceIndexToChange and mEntranceAnimating.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class GiftEntranceController : MonoBehaviour, OnGiftEntranceUpdateListener {

	public GameMain m_GameMain;

	private GameData mGameData;

	/// <summary>
	/// Passed to GiftUtil.getInstance so GiftUtil can call back into this controller; it is
	/// assigned in Start, so calls made before Start pass null.
	/// </summary>
	private GiftEntranceController sInstance;

	public GameObject m_Entrance;

	public Animator m_EntranceAnimator;

	public GameObject m_PromotionalGiftEntrancePrefab;

	public GameObject m_GrowthEntrancePrefab;

	public GameObject m_GrowthDialogPrefab;

	public GameObject[] m_GrowthEntrancePrefabs;

	/// <summary>
	/// Id of the entrance currently instantiated (0 promotional, 1–3 growth level, -1 before any);
	/// compared with each candidate id so the shown entrance is not rebuilt.
	/// </summary>
	private int mCurGiftId;

	/// <summary>
	/// Position in GiftUtil.GIFT_ENTRANCE_ORDER_LIST that the rotation is on; copied to
	/// GiftUtil.mNowEntranceIndex after each change so OnShow can restore it.
	/// </summary>
	private int mEntranceIndexToChange;

	private GameObject mLastEntranceGameObject;

	private Dialog mGrowthDialog;

	public PromotionalGiftDialog promotionalGiftDialog;

	public float m_EntranceChangeInterval = 15f;

	/// <summary>
	/// True from the moment ChangePrefabCoroutine claims a change until its In trigger; while set,
	/// UpdateEntrancePrefab refuses swaps and CheckUpdateGiftEntranceInterval returns false.
	/// </summary>
	private bool mEntranceAnimating = false;

	private DateTime mLastUpdateEntranceTime;

	/// <summary>
	/// Static, so listeners added through any instance share one list that outlives the instance;
	/// OnDestroy does not clear it.
	/// </summary>
	private static List<OnPromotionalGiftDialogClose> mPromotionalGiftDialogCloseListener= new List<OnPromotionalGiftDialogClose>();

	private static List<OnPromotionalGiftDialogNotShow> mPromotionalGiftDialogNotShowListener= new List<OnPromotionalGiftDialogNotShow>();

	public delegate void OnPromotionalGiftDialogClose();

	public delegate void OnPromotionalGiftDialogNotShow();

	void Awake()
	{
		// Registered here and removed in OnDestroy, so promotional-gift and purchase callbacks
		// only reach a live controller.
		PromotionalGift.AddPromotionalGiftListener(OnPromotionalGiftUpdate);
		BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
		mGameData = GameData.GetInstance ();
	}

	// Use this for initialization
	void Start () {
		sInstance = this;
		mCurGiftId = -1;
		mEntranceIndexToChange = 0;
		// Adds this controller to GiftUtil's timer listeners and hands it over for GiftUtil's
		// dialog wrappers if GiftUtil holds no controller yet.
		GiftUtil.getInstance (sInstance).AddGiftListener (this);
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnBackPressed();
		}
	}

	/// <summary>
	/// Slot 1 is refreshed with the current growth level before redrawing. The animating flag is
	/// cleared because a coroutine stopped mid-swap, as Unity does when the object is deactivated,
	/// leaves it set. The saved entrance is then redrawn at once without animation.
	/// </summary>
	public void OnShow() {
		GiftUtil.getInstance ().SetGrowthGiftId (GetCurrentShowGrowthLv ());
		mEntranceAnimating = false;
		UpdateEntranceImmediately (GiftUtil.getInstance().mNowEntranceIndex);
		// Invoke finds the method by its name string, so renaming ActiveShowPromotionalDialog
		// silently breaks this delayed call.
		Invoke ("ActiveShowPromotionalDialog", 0.5f);
	}

	private void ActiveShowPromotionalDialog(){
		if (!PromotionalGift.getInstance().ActiveShowPromotionalGiftDialogFirstOpen()) {
			foreach(OnPromotionalGiftDialogNotShow deleg in mPromotionalGiftDialogNotShowListener) {
				deleg();
			}
		}
	}

	/// <summary>
	/// Example: last change at 10:00:00 with the default 15 s interval returns true from 10:00:15
	/// on unless a swap is running; GiftUtil polls every 5 s, so the actual change can come up to 5
	/// s later.
	/// </summary>
	public bool CheckUpdateGiftEntranceInterval(DateTime time) {
		return mLastUpdateEntranceTime.AddSeconds(m_EntranceChangeInterval) <= time && !mEntranceAnimating;
	}

	/// <summary>
	/// The timer passes true to advance to the next slot; GiftUtil.OnDialogClose passes false to
	/// re-check the current slot first.
	/// </summary>
	public void OnUpdateGiftEntrance(Boolean next) {
		UpdateEntrance (-1, next);
	}

	public void OnUpdateTimeText() {
		UpdateEntranceTimeText ();
	}

	public void UpdateGrowthEntrance(){
		UpdateEntrance (1, false);
	}

	/// <summary>
	/// Walks the order list cyclically for at most one full lap and stops at the first slot
	/// UpdateEntrancePrefab accepts. A non-negative start index resets the position, and next false
	/// steps back one so the loop's first increment lands on the current slot. Example with two
	/// slots, position 1, next false: 1→0, then the loop tries 1, then 0. With next true from
	/// position 1 it tries 0, then 1.
	/// </summary>
	private void UpdateEntrance(int startEntranceIndex, Boolean next) {
		if (startEntranceIndex >= 0) {
			mEntranceIndexToChange = startEntranceIndex;
		}
		if(!next){
			mEntranceIndexToChange--;
		}
		for (int i = 0; i < GiftUtil.GIFT_ENTRANCE_ORDER_LIST.Length; i++) {
			mEntranceIndexToChange++;
			mEntranceIndexToChange %= GiftUtil.GIFT_ENTRANCE_ORDER_LIST.Length;
			if(UpdateEntrancePrefab()) {
				break;
			}
		}
	}

	/// <summary>
	/// Starts a swap only if the slot has a prefab, the entrance is active in the hierarchy, the id
	/// differs from the shown one and no swap is running; returning false lets UpdateEntrance try
	/// the next slot.
	/// </summary>
	private bool UpdateEntrancePrefab() {
		int id = GiftUtil.GIFT_ENTRANCE_ORDER_LIST[mEntranceIndexToChange];
		GameObject prefab = GetEntrancePrefab(id);
		if (prefab != null && m_Entrance.activeInHierarchy && mCurGiftId != id && !mEntranceAnimating) {
			StartCoroutine (ChangePrefabCoroutine());
			return true;
		}
		return false;
	}

	/// <summary>
	/// Re-reads the slot and re-checks the id when the coroutine starts. mCurGiftId, the saved
	/// index and the animating flag are claimed before the two-second wait, so overlapping calls
	/// treat the change as already made.
	/// </summary>
	private IEnumerator ChangePrefabCoroutine(){
		int id = GiftUtil.GIFT_ENTRANCE_ORDER_LIST[mEntranceIndexToChange];
		if (mCurGiftId != id) {
			GameObject prefab = GetEntrancePrefab (id);
			if (prefab != null) {
				mLastUpdateEntranceTime = DateTime.Now;
				mCurGiftId = id;
				GiftUtil.getInstance ().mNowEntranceIndex = mEntranceIndexToChange;
				mEntranceAnimating = true;
				// The Out trigger and two-second wait only happen when something is already under
				// the animator; on first display the new prefab appears straight away.
				if (m_EntranceAnimator.transform.childCount > 0) {
					m_EntranceAnimator.SetTrigger ("Out");
					yield return new WaitForSeconds (2f);
				}
				// The old instance is destroyed only after the wait so it stays visible during the
				// Out animation; the new copy is parented to m_Entrance and wired to OnClick.
				Destroy (mLastEntranceGameObject);
				mLastEntranceGameObject = Instantiate (prefab, m_Entrance.transform);
				SceneUtil.AttachNguiButton (mLastEntranceGameObject, OnClick, false);
				m_EntranceAnimator.SetTrigger ("In");
				mEntranceAnimating = false;
			}
		}
	}

	/// <summary>
	/// Performs the same swap as ChangePrefabCoroutine but skips the animation and the active and
	/// animating checks. It does nothing if that id is already shown or its slot has no prefab.
	/// </summary>
	private void UpdateEntranceImmediately(int entranceIndex){
		mEntranceIndexToChange = entranceIndex;
		int id = GiftUtil.GIFT_ENTRANCE_ORDER_LIST[mEntranceIndexToChange];
		if (mCurGiftId == id) {
			return;
		}
		GameObject prefab = GetEntrancePrefab(id);
		if (prefab != null) {
			mLastUpdateEntranceTime = DateTime.Now;
			mCurGiftId = id;
			GiftUtil.getInstance().mNowEntranceIndex = mEntranceIndexToChange;
			Destroy(mLastEntranceGameObject);
			mLastEntranceGameObject = Instantiate(prefab, m_Entrance.transform);
			SceneUtil.AttachNguiButton (mLastEntranceGameObject,OnClick, false);
		}
	}

	/// <summary>
	/// Returns the prefab for an entrance id. Id 0 returns the cached promotional prefab, loading
	/// it first while PromotionalGift.CanShow() holds. Ids 1–3 match only when equal to the current
	/// growth level and use m_GrowthEntrancePrefabs[lv-1], so that array needs three entries. Other
	/// ids, including the -1 placeholder in slot 1, give null. Each hit refreshes the countdown
	/// text before the caller instantiates the prefab.
	/// </summary>
	private GameObject GetEntrancePrefab(int index) {
		switch (index) {
		case 0:
			if (PromotionalGift.CanShow ()) {
				if (m_PromotionalGiftEntrancePrefab == null) {
					m_PromotionalGiftEntrancePrefab = PromotionalGift.getInstance ().LoadPromotionalGiftEntrancePrefab ();
				}
				if (m_PromotionalGiftEntrancePrefab != null) {
					UpdateEntranceTimeText ();
					return m_PromotionalGiftEntrancePrefab;
				}
			}
			return m_PromotionalGiftEntrancePrefab;
		case 1:
		case 2:
		case 3:
			int lv = GetCurrentShowGrowthLv();
			if (lv == index) {
				m_GrowthEntrancePrefab = m_GrowthEntrancePrefabs [lv-1];
				UpdateEntranceTimeText ();
				return m_GrowthEntrancePrefab;
			}
			break;
		}

		return null;
	}

	/// <summary>
	/// Dispatches on the instantiated object's name, which Unity suffixes with "(Clone)"; a renamed
	/// entrance prefab needs a matching case or its taps are ignored.
	/// </summary>
	public void OnClick(GameObject go) {
		switch (go.name) {
		case "gift_entrance(Clone)":
			ShowPromotionalGiftDialog ();
			break;
		case "growth_gift_entrance(Clone)":
		case "gift_entrance 3(Clone)":
		case "gift_entrance 2(Clone)":
		case "gift_entrance_1(Clone)":
				ShowGrowthGiftDialog ();
			break;
		}
	}

	/// <summary>
	/// Picks a level with the same checks in the same order as GetCurrentShowGrowthLv (3, then 2,
	/// then 1) and returns that level's countdown. Returns empty when no level is active.
	/// </summary>
	public string GetGrowthGiftTimeText(bool isdialog) {
		string text = string.Empty;
		string lv1StartTime = mGameData.GetString ("growth_gift_lv1_start_time", string.Empty);
		string lv2StartTime = mGameData.GetString ("growth_gift_lv2_start_time", string.Empty);
		string lv3StartTime = mGameData.GetString ("growth_gift_lv3_start_time", string.Empty);
		bool isLv1Buyed = mGameData.GetBool ("growth_gift_lv1_buyed", false);
		bool isLv2Buyed = mGameData.GetBool ("growth_gift_lv2_buyed", false);
		bool isLv3Buyed = mGameData.GetBool ("growth_gift_lv3_buyed", false);
		if (lv3StartTime != string.Empty && !isLv3Buyed) {
			DateTime lv3Start = DateTime.Parse(lv3StartTime);
			DateTime lv3End = DateTime.Parse (lv3StartTime);
			lv3End = lv3End.AddDays (2.0);
			DateTime now = DateTime.Now;
			if (now.CompareTo (lv3Start) >= 0 && now.CompareTo (lv3End) <= 0) {
				return GetGrowthGiftTimeText (isdialog, 3);
			}
		}
		if (lv2StartTime != string.Empty && !isLv2Buyed) {
			DateTime lv2Start = DateTime.Parse(lv2StartTime);
			DateTime lv2End = DateTime.Parse (lv2StartTime);
			lv2End = lv2End.AddDays (2.0);
			DateTime now = DateTime.Now;
			if (now.CompareTo (lv2Start) >= 0 && now.CompareTo (lv2End) <= 0) {
				return GetGrowthGiftTimeText (isdialog, 2);
			}
		}
		if (lv1StartTime != string.Empty && !isLv1Buyed) {
			DateTime lv1Start = DateTime.Parse(lv1StartTime);
			DateTime lv1End = DateTime.Parse (lv1StartTime);
			
			lv1End = lv1End.AddDays (2.0);
			DateTime now = DateTime.Now;
			if (now.CompareTo (lv1Start) >= 0 && now.CompareTo (lv1End) <= 0) {
				return GetGrowthGiftTimeText (isdialog, 1);
			}
		}
		return text;
	}

	/// <summary>
	/// Returns empty unless the stored start time exists and now lies between start and start + 2
	/// days. Example: 1 day 5 h 30 min left gives "1D 5H" on the entrance and "OFFER ENDS IN: 1D,
	/// 5H" in the dialog, with minutes dropped. An index outside 1–3 returns empty. DateTime.Parse
	/// throws if the stored string is not a date.
	/// </summary>
	public string GetGrowthGiftTimeText(bool isdialog, int index) {
		string text = string.Empty;
		string startTime = string.Empty;
		switch(index) {
		case 1:
			startTime = mGameData.GetString("growth_gift_lv1_start_time", string.Empty);
			break;
		case 2:
			startTime = mGameData.GetString("growth_gift_lv2_start_time", string.Empty);
			break;
		case 3:
			startTime = mGameData.GetString("growth_gift_lv3_start_time", string.Empty);
			break;
		}
		if (startTime != string.Empty) {
			DateTime start = DateTime.Parse(startTime);
			DateTime end = DateTime.Parse (startTime);
			
			end = end.AddDays (2.0);
			DateTime now = DateTime.Now;
			if (now.CompareTo (start) >= 0 && now.CompareTo (end) <= 0) {
				System.TimeSpan interval = end - now;
				if(isdialog) {
					text = "OFFER ENDS IN: " + interval.Days + "D, " + interval.Hours + "H";
				}else {
					text = interval.Days + "D " + interval.Hours + "H";
				}
			}
		}
		return text;
	}

	/// <summary>
	/// Returns the highest growth level that has a stored start time, is not bought, and has a
	/// two-day window containing now; otherwise returns -1. Example: level 1 started yesterday and
	/// level 2 an hour ago, neither bought, gives 2. Changes here must be mirrored in
	/// GetGrowthGiftTimeText(bool).
	/// </summary>
	public int GetCurrentShowGrowthLv() {
		string lv1StartTime = mGameData.GetString ("growth_gift_lv1_start_time", string.Empty);
		string lv2StartTime = mGameData.GetString ("growth_gift_lv2_start_time", string.Empty);
		string lv3StartTime = mGameData.GetString ("growth_gift_lv3_start_time", string.Empty);
		bool isLv1Buyed = mGameData.GetBool ("growth_gift_lv1_buyed", false);
		bool isLv2Buyed = mGameData.GetBool ("growth_gift_lv2_buyed", false);
		bool isLv3Buyed = mGameData.GetBool ("growth_gift_lv3_buyed", false);
		if (lv3StartTime != string.Empty && !isLv3Buyed) {
			DateTime lv3Start = DateTime.Parse(lv3StartTime);
			DateTime lv3End = DateTime.Parse (lv3StartTime);
			lv3End = lv3End.AddDays (2.0);
			DateTime now = DateTime.Now;
			if (now.CompareTo (lv3Start) >= 0 && now.CompareTo (lv3End) <= 0) {
				return 3;
			}
		}
		if (lv2StartTime != string.Empty && !isLv2Buyed) {
			DateTime lv2Start = DateTime.Parse(lv2StartTime);
			DateTime lv2End = DateTime.Parse (lv2StartTime);
			lv2End = lv2End.AddDays (2.0);
			DateTime now = DateTime.Now;
			if (now.CompareTo (lv2Start) >= 0 && now.CompareTo (lv2End) <= 0) {
				return 2;
			}
		}
		if (lv1StartTime != string.Empty && !isLv1Buyed) {
			DateTime lv1Start = DateTime.Parse(lv1StartTime);
			DateTime lv1End = DateTime.Parse (lv1StartTime);
			
			lv1End = lv1End.AddDays (2.0);
			DateTime now = DateTime.Now;
			if (now.CompareTo (lv1Start) >= 0 && now.CompareTo (lv1End) <= 0) {
				return 1;
			}
		}
		return -1;
	}

	/// <summary>
	/// Builds the dialog only when no growth dialog is held. The timer text and layout are set on
	/// m_GrowthDialogPrefab itself before it is handed to AddLayer. The button image, body image
	/// and TagData row are then set for the current level, and that level's shown flag is stored so
	/// GiftUtil.CanShowGrowthGift refuses it afterwards.
	/// </summary>
	public void ShowGrowthGiftDialog() {
		if (mGrowthDialog == null) {
			int lv = GetCurrentShowGrowthLv();
			string time = GetGrowthGiftTimeText(true, lv);
			if(time != string.Empty){
				SceneUtil.SetText(SceneUtil.FindChild( m_GrowthDialogPrefab, "lv1_time_text"), time);
			}
			//通过强制立即重建布局的方式使文字图片能够垂直居中
			LayoutRebuilder.ForceRebuildLayoutImmediate(SceneUtil.FindChild(m_GrowthDialogPrefab, "timer").GetComponent<RectTransform>());
			mGrowthDialog = m_GameMain.AddLayer( m_GrowthDialogPrefab ) as Dialog;
			switch(lv) {
			case 3:
				SceneUtil.SetImage (SceneUtil.FindChild (mGrowthDialog.gameObject, "button_growth_gift_lv1"), ResourceManager.LoadSprite ("UIRes/Gift/pack_button_3.99", true));
				// The TagData value (8, 9, 10 for levels 1, 2, 3) is both the row read from
				// shop_Sheet1 and the skuIndex that OnPurchaseUpdate maps back to the level's
				// bought flag.
				SceneUtil.FindChild(mGrowthDialog.gameObject, "button_growth_gift_lv1").GetComponent<TagData>().data = 10;
				SceneUtil.SetImage (SceneUtil.FindChild (mGrowthDialog.gameObject, "body"), ResourceManager.LoadSprite ("UIRes/Gift/offer_eiffeltower", true));
				mGameData.SetBool ("growth_gift_lv3_dialog_shown", true);
				break;
			case 2:
				SceneUtil.SetImage (SceneUtil.FindChild (mGrowthDialog.gameObject, "button_growth_gift_lv1"), ResourceManager.LoadSprite ("UIRes/Gift/pack_button_1.99", true));
				SceneUtil.SetImage (SceneUtil.FindChild (mGrowthDialog.gameObject, "body"), ResourceManager.LoadSprite ("UIRes/Gift/offer_leaningtower", true));
				SceneUtil.FindChild(mGrowthDialog.gameObject, "button_growth_gift_lv1").GetComponent<TagData>().data = 9;
				mGameData.SetBool ("growth_gift_lv2_dialog_shown", true);
				break;
			case 1:
				SceneUtil.SetImage (SceneUtil.FindChild (mGrowthDialog.gameObject, "button_growth_gift_lv1"), ResourceManager.LoadSprite ("UIRes/Gift/pack_button_0.99", true));
				SceneUtil.SetImage (SceneUtil.FindChild (mGrowthDialog.gameObject, "body"), ResourceManager.LoadSprite ("UIRes/Gift/offer_statueofliberty", true));
				SceneUtil.FindChild(mGrowthDialog.gameObject, "button_growth_gift_lv1").GetComponent<TagData>().data = 8;
				mGameData.SetBool ("growth_gift_lv1_dialog_shown", true);
				break;
			}
			mGrowthDialog.m_GameMain = m_GameMain;
			mGrowthDialog.listener = delegate (Dialog clickedDialog, GameObject go) {
				switch(go.name) {
				case "close":
					mGrowthDialog.Dissmiss();
					// The reference is dropped only when no growth level remains active;
					// GiftUtil.OnDialogClose then makes the entrance re-check its current slot.
					if(GetCurrentShowGrowthLv() <= 0){
						mGrowthDialog = null;
					}
					GiftUtil.getInstance(sInstance).OnDialogClose();
					break;
				case "button_growth_gift_lv1":
					// The row selects the SKU id in shop_Sheet1 and doubles as the purchase index;
					// rows 8–10 also report level 1–3 in the click event.
					int index = SceneUtil.GetTagData(go);
					JSONArray json = ResourceManager.LoadSheet("shop_Sheet1");
					JSONObject jsonObject = json[index].AsObject;
					string skuId = (string)jsonObject["id"];
					BillingManager.StartPurchaseSku(index, skuId);
					if(index == 8) {
						AppUtils.Upload101("word_nativeoffer_click", "", "", 1, true);
					}
					if(index == 9) {
						AppUtils.Upload101("word_nativeoffer_click", "", "", 2, true);
					}
					if(index == 10) {
						AppUtils.Upload101("word_nativeoffer_click", "", "", 3, true);
					}
					break;
				}
			};
			BillingManager.m_Entrance = 2;
			// With no active level (-1) the dialog still opens, but no show event is sent.
			if(lv > 0){
				AppUtils.Upload101("word_nativeoffer_show", "", "", lv, true);
			}
		}
	}

	public void HideGroewthGiftDialog() {
		if (mGrowthDialog != null) {
			mGrowthDialog.Dissmiss ();
			if(GetCurrentShowGrowthLv() <= 0){
				mGrowthDialog = null;
			}
		}
	}

	/// <summary>
	/// Does nothing until PromotionalGift.IsReady(). An open dialog is reused rather than
	/// duplicated, but the show event is sent on every call that passes the ready check.
	/// </summary>
	public void ShowPromotionalGiftDialog() {
		if (PromotionalGift.IsReady() == false) {
			return;
		}
		GameObject scrollviewGo = PromotionalGift.getInstance().LoadPromotionalGiftDialogPrefab();
		if (promotionalGiftDialog == null) {
			promotionalGiftDialog = PromotionalGiftDialog.ShowPromotionalGiftDialog(scrollviewGo, m_GameMain);
			promotionalGiftDialog.listener = delegate (Dialog clickedDialog, GameObject go) {
				switch(go.name) {
				case "close":
					promotionalGiftDialog.Dissmiss();
					// Clearing the field lets the next ShowPromotionalGiftDialog build a fresh
					// dialog; close listeners run after GiftUtil has re-checked the entrance.
					promotionalGiftDialog = null;
					GiftUtil.getInstance(sInstance).OnDialogClose();
					foreach(OnPromotionalGiftDialogClose deleg in mPromotionalGiftDialogCloseListener) {
						deleg();
					}
					break;
				case "purchase":
					AppUtils.Upload101("word_offer_click", "" + PromotionalGift.m_FileNames[0], "", 1, true);
					BillingManager.StartPurchasePromotionalGiftSku();
					break;
				}
			};
		}
		AppUtils.Upload101("word_offer_show", "" + PromotionalGift.m_FileNames[0], "", 1, true);
	}

	/// <summary>
	/// Escape, which Unity also reports for the Android back key, dismisses nothing here. It only
	/// notifies close listeners while the promotional dialog is held and re-checks the entrance
	/// while either dialog is held.
	/// </summary>
	private void OnBackPressed() {
		if (promotionalGiftDialog != null) {
			foreach(OnPromotionalGiftDialogClose deleg in mPromotionalGiftDialogCloseListener) {
				deleg();
			}
		}
		if (promotionalGiftDialog != null || mGrowthDialog != null) {
			GiftUtil.getInstance(sInstance).OnDialogClose();
		}
	}

	public void HidePromotionalGiftDialog() {
		if (promotionalGiftDialog != null) {
			promotionalGiftDialog.Dissmiss();
			promotionalGiftDialog = null;
		}
	}

	/// <summary>
	/// Writes countdowns into the "text" child of the prefab objects themselves, so only copies
	/// instantiated afterwards carry them. The promotional countdown runs to
	/// PromotionalGift.m_EndTime, e.g. 2 days 3 h left gives "2D 3H".
	/// </summary>
	private void UpdateEntranceTimeText() {
		string text = string.Empty;
		if (m_GrowthEntrancePrefab != null) {
			text = GetGrowthGiftTimeText(false);
			if(text != null) {
				SceneUtil.SetText(SceneUtil.FindChild(m_GrowthEntrancePrefab, "text"), text);
			}
		}
		if (m_PromotionalGiftEntrancePrefab != null) {
			DateTime now = DateTime.Now;
			System.TimeSpan interval = PromotionalGift.m_EndTime - now;
			text = interval.Days + "D " + interval.Hours + "H";
			SceneUtil.SetText(SceneUtil.FindChild(m_PromotionalGiftEntrancePrefab, "text"), text);
		}
	}

	/// <summary>
	/// With a cached prefab, timeState 1 keeps it, -1 leaves it alone and any other value drops it;
	/// it is also dropped when CanShow fails. If the dropped prefab belonged to the entrance on
	/// screen, that instance is destroyed and the rotation advances. With no cached prefab the
	/// rotation just advances, which may load and show it.
	/// </summary>
	private void OnPromotionalGiftUpdate(int timeState) {
		if (m_PromotionalGiftEntrancePrefab != null) {
			if(timeState != -1){
				m_PromotionalGiftEntrancePrefab = timeState == 1?m_PromotionalGiftEntrancePrefab:null;
			}
			if(!PromotionalGift.CanShow()) {
				m_PromotionalGiftEntrancePrefab = null;
			}
			if(m_PromotionalGiftEntrancePrefab == null && mCurGiftId == 0){
				Destroy(mLastEntranceGameObject);
				UpdateEntrance(-1, true);
			}
		}
		else {
			UpdateEntrance(-1, true);
		}
	}

	/// <summary>
	/// Ignores purchases that are not user-initiated. Slot 1 keeps the bought level's id, and
	/// GetEntrancePrefab then rejects that id because GetCurrentShowGrowthLv skips bought levels.
	/// UpdateGrowthEntrance therefore falls through to the promotional slot.
	/// </summary>
	private void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy) {
		if(!userBuy) {
			return;
		}
		if (skuIndex == -1) {
			OnPromotionalGiftUpdate(-1);
		}
		if (skuIndex == 8) {
			GameData.GetInstance().SetBool("growth_gift_lv1_buyed", true);
			if(mCurGiftId == 1){
				Destroy(mLastEntranceGameObject);
				UpdateGrowthEntrance();
			}
		}
		if (skuIndex == 9) {
			GameData.GetInstance().SetBool("growth_gift_lv2_buyed", true);
			if(mCurGiftId == 2){
				Destroy(mLastEntranceGameObject);
				UpdateGrowthEntrance();
			}
		}
		if (skuIndex == 10) {
			GameData.GetInstance().SetBool("growth_gift_lv3_buyed", true);
			if(mCurGiftId == 3){
				Destroy(mLastEntranceGameObject);
				UpdateGrowthEntrance();
			}
		}
	}

	/// <summary>
	/// Adding goes through an instance, but the lists are static and removal is static, so removal
	/// needs no controller.
	/// </summary>
	public void AddPromotionalDialogCloseListener(OnPromotionalGiftDialogClose deleg) {
		mPromotionalGiftDialogCloseListener.Add (deleg);
	}

	public static void RemovePromotionalDialogCloseListener(OnPromotionalGiftDialogClose deleg) {
		mPromotionalGiftDialogCloseListener.Remove (deleg);
	}

	public void AddOnNotNeedShowPromotionalGiftDialogListener(OnPromotionalGiftDialogNotShow deleg) {
		mPromotionalGiftDialogNotShowListener.Add (deleg);
	}

	public static void RemoveOnNotNeedShowPromotionalGiftDialogListener(OnPromotionalGiftDialogNotShow deleg) {
		mPromotionalGiftDialogNotShowListener.Remove (deleg);
	}

	void OnDestroy()
	{
		PromotionalGift.RemovePromotionalGiftListener(OnPromotionalGiftUpdate);
		BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
	}

}
