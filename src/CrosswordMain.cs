/*
 * Runs one crossword level screen. It loads a level's JSON into the keyboard and the grid panel,
 * replays the saved progress of that level, and handles the panel's callbacks for extra words,
 * special words and completion. Progress is stored per level id in GameData, so mCurrentLevelId
 * must be set before SetPuzzle reads or writes those arrays; StartCrossword sets it when a
 * MSG_START_CROSSWORD message arrives. Coins are kept both in mCoins and in GameData, and each
 * flying-coin animation adds one coin when it reaches the coin icon. Billing and ad listeners are
 * registered in Awake and removed in OnDestroy, and a timed reward chest and several first-time
 * guide dialogs sit on top of the level.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class CrosswordMain : LayerMain {
	/// <summary>
	/// Score for an extra word, indexed by the word's length in OnExtraWord. Words of up to two
	/// letters score 0, three letters score 1, and each further letter adds 2, so a five-letter
	/// word adds 5 and a ten-letter word adds 15.
	/// </summary>
	public static readonly int[] SCORE = {0, 0, 0, 1, 3, 5, 7, 9, 11, 13, 15};
	public const int REWARD_VIDEO_COIN_GET = 25;
	public const int HINT_COST = 50;
	/// <summary>
	/// Static and true only while SetPuzzle runs. OnSelectWordResult checks it so that replaying
	/// saved words gives the keyboard no feedback.
	/// </summary>
	public static bool sSettingPuzzle;
	/// <summary>
	/// Set by SetPuzzle so that Start does not load m_Json again when a level was already given
	/// through HandleMessage.
	/// </summary>
	private bool mHasPuzzle;
	public bool m_FastFinishLevel;
	public CrosswordPanel m_Panel;
	public Keyboard m_Keyboard;
	public GameObject m_Log;
	public string m_Json;
	public Text m_CoinText;
	public Sprite[] m_LettersSprites;
	public GameObject m_RewardWordBg;
	public GameObject m_RewardWord;
	public const int REWARD_WORD_TYPE_LAST_WORD = 0;
	public const int REWARD_WORD_TYPE_LETTER_MAX = 1;
	public const int REWARD_WORD_TYPE_SPECIAL_WORD = 2;
	public const int REWARD_WORD_TYPE_FIRST_WORD = 3;
	public const int REWARD_WORD_TYPE_FINISH_FIVE_WORD = 4;
	public GameObject m_AwingCoin;
	public GameObject m_CoinIcon;
	/// <summary>
	/// Set when the special word was also the level's last word. Completion then waits until the
	/// last flying coin arrives instead of running at once.
	/// </summary>
	private bool mShouldCallOnPuzzleCompleted;
	public const int AWING_CHEST_START_LEVEL = 12;
	public const float AWING_CHEST_SHOW_DURATION = 89;
	public GameObject m_AwingChestPrefab;
	private GameObject mAwingChest;
	private IEnumerator mAwingChestCoroutine;
	public GameObject m_GiftEntrance;
	public GameObject m_Hint;
	private int mCurrentLevelIndex;
	private int mCurrentLevelId;
	private MiddleLevelConfig mCurrentMiddleLevelConfig;
	private GameObject mExtraWords;
	private bool mExtraWordGuideShown;
	private List<string> mSelectedExtraWords = new List<string>();
	private string mAllSelectedExtraWords = string.Empty;
	private int mNewExtraWordCount;
	private int mNewExtraWordScore;
	private bool mSpecialWordCoinCollected;
	private int mCoins;

	/// <summary>
	/// Write-only switch that shows or hides the golden_finger button, the same button Awake sets
	/// from m_FastFinishLevel.
	/// </summary>
	public bool enalbeFastFinishLevel {
		set { SceneUtil.FindChild(gameObject, "golden_finger").SetActive(value); }
	}

	public override void Awake() {
		base.Awake();
		SceneUtil.FindChild(gameObject, "golden_finger").SetActive(m_FastFinishLevel);
		mExtraWords = SceneUtil.FindChild(gameObject, "extra_words");
		mExtraWordGuideShown = PlayerGuide.HasExtraWordsGuideShown();
		// The extra_words button stays hidden until the extra-words guide has been seen. The first
		// extra word reveals it in OnExtraWord.
		mExtraWords.SetActive(mExtraWordGuideShown);

		GameData data = GameData.GetInstance();
		mCoins = data.GetInt("coins");
		m_CoinText.text = "" + mCoins;
		// These listeners must be removed in OnDestroy, because the managers hold callbacks into
		// this component.
		BillingManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
		AdManager.AddADUpdateListener(OnADUpdate);
	}

	private void Start() {
		if (!mHasPuzzle) {
			if (!string.IsNullOrEmpty(m_Json)) {
				SetPuzzle(m_Json, false);
			}
		}
	}

	public void SetPuzzle(string puzzle, bool editorMode) {
		JSONNode json = JSON.Parse(puzzle);
		SetPuzzle(json, editorMode);
	}

	/// <summary>
	/// Reads the level's saved special-word flag and extra-word totals before the panel is built.
	/// The panel is told whether the special-word coins are still to be won.
	/// </summary>
	public void SetPuzzle(JSONNode json, bool editorMode) {
		mHasPuzzle = true;
		sSettingPuzzle = true;
		GameData data = GameData.GetInstance();
		mSpecialWordCoinCollected = data.GetBoolInArray("level_special_word_coin_collected", mCurrentLevelId);
		mNewExtraWordCount = data.GetIntInArray("level_extra_word_count", mCurrentLevelId);
		mNewExtraWordScore = data.GetIntInArray("level_extra_word_score", mCurrentLevelId);
		m_Json = json.ToString();
		string letters = LevelManager.RearrangeLetters(json["letters"]);
		m_Keyboard.SetLetters(letters, m_LettersSprites);
		// The last argument is true only if the special-word coins have not been collected on this
		// level yet.
		m_Panel.SetPuzzle(json, editorMode, m_LettersSprites, !mSpecialWordCoinCollected);

		mAllSelectedExtraWords = data.GetStringInArray("level_extra_words", mCurrentLevelId);
		if (mAllSelectedExtraWords == null) {
			mAllSelectedExtraWords = string.Empty;
		}
		// Empty pieces are skipped, so an empty saved string gives an empty list rather than one
		// blank word.
		string[] extraWords = mAllSelectedExtraWords.Split(CrosswordPanel.WORD_SPLITOR);
		mSelectedExtraWords.Clear();
		foreach (string word in extraWords) {
			if (!string.IsNullOrEmpty(word)) {
				mSelectedExtraWords.Add(word);
			}
		}

		//恢复上次做的关卡       
		string selectedWords = data.GetString("last_level_selected_words");
		string[] words = selectedWords.Split(CrosswordPanel.WORD_SPLITOR);
		for (int i = 0; i < words.Length; i++) {
			if (!string.IsNullOrEmpty(words[i])) {
				// Replays the saved words with isUserInput false while sSettingPuzzle is still
				// true, so the grid is restored without keyboard feedback.
				OnSelectWordFromKeyboard(words[i], false);
			}
		}
		// Saved hints are space-separated integers read in pairs. For example "3 1 5 0" restores
		// ResumeHint(3, 1) and then ResumeHint(5, 0).
		string hintPosition = data.GetString("last_level_hint_position").Trim();
		string[] positions = hintPosition.Split(' ');
		List<int> positionList = new List<int>();
		for (int i = 0; i < positions.Length; i++) {
			if (!string.IsNullOrEmpty(positions[i])) {
				positionList.Add(int.Parse(positions[i]));
			}
		}
		for (int i = 0; i < positionList.Count; i += 2) {
			m_Panel.ResumeHint(positionList[i], positionList[i + 1]);
		}
		sSettingPuzzle = false;
	}

	public void OnSelectWordFromKeyboard(string word, bool isUserInput) {
		m_Panel.SelectWord(word, isUserInput);
	}

	public void OnSelectWordResult(int selectResult) {
		if (!sSettingPuzzle) {
			m_Keyboard.OnSelectWordResult(selectResult);
		}
	}

	/// <summary>
	/// Pays the special-word coins at most once per level. The flag is saved right away, so
	/// repeating the word or reloading the level pays nothing more.
	/// </summary>
	public void OnSpecialWord(string word, Vector3[] position, bool[] hasCoin, bool lastWord) {
		if (m_Log != null) {
			m_Log.GetComponent<Text>().text = "special word";
		}
		if (!mSpecialWordCoinCollected) {
			mSpecialWordCoinCollected = true;
			GameData data = GameData.GetInstance();
			data.SetBoolInArray("level_special_word_coin_collected", mCurrentLevelId, true);
			mShouldCallOnPuzzleCompleted = lastWord;
			PlayAwingCoinAnim(word, position, hasCoin);
		}
	}

	/// <summary>
	/// Flies a single coin from a letter position to the coin icon. It is marked as first so it
	/// plays a sound, and not as last, so it never triggers a delayed completion.
	/// </summary>
	public void PlayAwingCoinAnim(Vector3 letterPosition) {
		Transform camera = Camera.main.transform;
		Vector3 P0 = camera.InverseTransformPoint(letterPosition);
		P0.y += 1;
		GameObject awingCoin = Object.Instantiate(m_AwingCoin, P0, m_AwingCoin.transform.rotation);
		AwingCoinController awingCoinController = awingCoin.GetComponent<AwingCoinController>();
		awingCoinController.setoOrigin(awingCoin.transform);
		awingCoinController.setTerminus(m_CoinIcon.transform);
		awingCoinController.initBezier(40);
		awingCoinController.setCurrentLayer(AwingCoinController.AWING_COIN_LAYER_CROSSWORDMAIN);
		awingCoinController.setFirstAwingCoin(true);
		awingCoinController.setLastAwingCoin(false);
		awingCoinController.setAwingCoinReachListener(OnAwingCoinReach);
	}

	/// <summary>
	/// Spawns one flying coin for each letter whose hasCoin entry is true. position and hasCoin
	/// need at least word.Length entries.
	/// </summary>
	private void PlayAwingCoinAnim(string word, Vector3[] position, bool[] hasCoin) {
		Transform camera = Camera.main.transform;
		bool hasOneSound = false;
		int lastIndex = -1;
		// Scans from the end to find the last letter that carries a coin. Only that coin is
		// flagged as last.
		for (int i = word.Length - 1; i >= 0; i--) {
			if (hasCoin[i] && lastIndex < 0) {
				lastIndex = i;
				break;
			}
		}
		for (int i = 0; i < word.Length; i++) {
			if (!hasCoin[i]) {
				continue;
			}
			// The world position is moved into camera-local space and raised one unit before the
			// coin is created there.
			Vector3 P0 = camera.InverseTransformPoint(position[i]);
			P0.y += 1;
			GameObject awingCoin = Object.Instantiate(m_AwingCoin, P0, m_AwingCoin.transform.rotation);
			AwingCoinController awingCoinController = awingCoin.GetComponent<AwingCoinController>();
			awingCoinController.setoOrigin(awingCoin.transform);
			awingCoinController.setTerminus(m_CoinIcon.transform);
			// Letters further along get a larger value, for example 30 for the first letter and 50
			// for the third, which gives each coin its own curve setting.
			awingCoinController.initBezier(20 + (i + 1) * 10);
			awingCoinController.setCurrentLayer(AwingCoinController.AWING_COIN_LAYER_CROSSWORDMAIN);
			// Only the first coin spawned is marked first, so a group of coins plays one sound
			// rather than one sound per coin.
			if (!hasOneSound) {
				hasOneSound = true;
				awingCoinController.setFirstAwingCoin(hasOneSound);
			}
			else {
				awingCoinController.setFirstAwingCoin(false);
			}
			if (i == lastIndex) {
				awingCoinController.setLastAwingCoin(true);
			} else {
				awingCoinController.setLastAwingCoin(false);
			}
			awingCoinController.setAwingCoinReachListener(OnAwingCoinReach);
		}
	}

	/// <summary>
	/// Ignores coins from other layers' entrances. Each arriving coin adds exactly one coin.
	/// </summary>
	private void OnAwingCoinReach(bool playSound, int entrance, bool lastCoin) {
		if (entrance != AwingCoinController.AWING_COIN_LAYER_CROSSWORDMAIN) {
			return;
		}
		AddCoin(1, playSound);
		// The flag is cleared before OnPuzzleCompleted is called, so a deferred completion runs
		// only once.
		if (lastCoin && mShouldCallOnPuzzleCompleted) {
			mShouldCallOnPuzzleCompleted = false;
			OnPuzzleCompleted();
		}
	}

	/// <summary>
	/// A word already found on this level is ignored, so repeats add no count, score or coin.
	/// </summary>
	public void OnExtraWord(string word) {
		if (m_Log != null) {
			m_Log.GetComponent<Text>().text = "bonus word: " + word;
		}
		if (mSelectedExtraWords.Contains(word)) {
			return;
		}
		mSelectedExtraWords.Add(word);
		if (mAllSelectedExtraWords == string.Empty) {
			mAllSelectedExtraWords = word;
		}
		else {
			// New words are appended with a "|" separator. SetPuzzle later splits the saved string
			// with CrosswordPanel.WORD_SPLITOR.
			mAllSelectedExtraWords += "|" + word;
		}
		GameData data = GameData.GetInstance();
		// save selected extra words immediately
		data.SetStringInArray("level_extra_words", mCurrentLevelId, mAllSelectedExtraWords);
		UIAnimation anim = UIAnimationManager.StartAnimation("shake", mExtraWords.transform);
		// The first extra word found before the guide was seen makes the button visible. The guide
		// opens once the shake animation ends.
		if (!mExtraWordGuideShown) {
			mExtraWords.SetActive(true);
			anim.endListener = delegate(UIAnimation endedAnim) {
				ShowGuideExtraWords();
			};
		}
		// The count and score are saved on every word, so they survive leaving the level before it
		// is finished.
		mNewExtraWordCount++;
		mNewExtraWordScore += SCORE[word.Length];
		data.SetIntInArray("level_extra_word_count", mCurrentLevelId, mNewExtraWordCount);
		data.SetIntInArray("level_extra_word_score", mCurrentLevelId, mNewExtraWordScore);
	}

	public void OnPuzzleCompleted() {
		if (m_Log != null) {
			m_Log.GetComponent<Text>().text = "game completed!";
		}
		GameData data = GameData.GetInstance();
		// Clears the resume data so the next level starts with an empty grid.
		data.SetString("last_level_selected_words", string.Empty);
		data.SetString("last_level_hint_position", string.Empty);

		bool passLevel = false;
		if (mCurrentMiddleLevelConfig != null) {
			// UI逻辑通过后，将score也更新。
			passLevel = m_GameMain.OnCompleteLevel(mCurrentMiddleLevelConfig, mCurrentLevelIndex);
			AppUtils.Upload101WithTab("word_level_win", "" + data.GetInt("coins"), mCurrentLevelId);
		}
		if (mNewExtraWordCount > 0) {
			// Pays one coin for each new extra word, for example 3 coins for 3 words.
			AddCoin(mNewExtraWordCount);
		}
		int passScore = mNewExtraWordScore;
		if (passLevel) {
			// The panel's score counts only when GameMain reports the level as passed. Extra-word
			// score always counts.
			passScore += m_Panel.score;
		}
		// The assignments inside these calls reset the fields to zero and save that zero in the
		// same step.
		data.SetIntInArray("level_extra_word_count", mCurrentLevelId, mNewExtraWordCount = 0);
		data.SetIntInArray("level_extra_word_score", mCurrentLevelId, mNewExtraWordScore = 0);
		data.AddInt("score", passScore);
		// The Complete layer opens after 0.7 seconds.
		Invoke("ShowCompleteByInvoke", 0.7f);
	}

	/// <summary>
	/// Reads the middle level's progress from the saved nested JSON
	/// (top_levels[parentIndex].middle_levels[index]) and sends it, with the number of levels, to
	/// the Complete layer. It needs mCurrentMiddleLevelConfig to be set.
	/// </summary>
	private void ShowCompleteByInvoke() {
		PushLayer("Complete");
		int parentIndex = mCurrentMiddleLevelConfig.parentIndex;
		int index = mCurrentMiddleLevelConfig.index;
		GameData data = GameData.GetInstance();
		JSONObject midLevelJson = data.GetSubJsonInArray(data.GetSubJsonInArray(null, "top_levels", parentIndex), "middle_levels", index);
		int midLevelProgress = midLevelJson["middle_level_progress"].AsInt;
		Message msg = Message.Obtain(MsgCode.MSG_COMPLETE_CROSSWORD, midLevelProgress, mCurrentMiddleLevelConfig.levels.Count);
		m_GameMain.DispatchMessage("Complete", msg);
	}

	public override void OnClick(GameObject  go) {
		if (!CanClick()) {
			return;
		}
		switch (go.name) {
		case "hint":
			AppUtils.Upload101WithTab("word_hint_click", string.Empty, mCurrentLevelId);
			// Hint returns false when it cannot be used, and the shop opens instead.
			if (!m_Panel.Hint()) {
				PushLayer("Shop");
				AppUtils.Upload101WithEntrance("word_shop_enter", string.Empty, "4");
			}
			else {
				AppUtils.Upload101WithTab("word_hint_use", string.Empty, mCurrentLevelId);
			}
			break;
		case "shuffle":
			m_Keyboard.Shuffle();
			AppUtils.Upload101WithTab("word_shuffle_use", string.Empty, mCurrentLevelId);
			break;
		case "pause":
			OnBackPressed();
			break;
		case "extra_words":
			PushLayer("ExtraWords");
			Message msg = Message.Obtain(MsgCode.MSG_SET_EXTRA_WORDS, 0, 0, mSelectedExtraWords);
			m_GameMain.DispatchMessage("ExtraWords", msg);
			break;
		case "coin_add":
			PushLayer("Shop");
			AppUtils.Upload101WithEntrance("word_shop_enter", string.Empty, "3");
			break;
		case "golden_finger":
			m_Panel.GolderFinger();
			break;
		// Unity names instantiated copies with a "(Clone)" suffix, and this case matches the chest
		// that ShowAwingChest creates.
		case "AwingChest(Clone)":
			AwingChestController controler = mAwingChest.GetComponent<AwingChestController>();
			ShowAwingChestDialog(AdManager.VIDEO_ENTRANCE_CROSSWORD_AWING_CHEST, controler, GetCurrentLevelId());
			break;
		case "gift_entrance(Clone)":
			GiftUtil.getInstance().ShowPromotionalGiftDialog();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Returns false for any message it does not handle. MSG_START_CROSSWORD brings the
	/// middle-level config in obj and the level index in arg1.
	/// </summary>
	public override bool HandleMessage(Message msg) {
		switch (msg.what) {
		case MsgCode.MSG_START_CROSSWORD:
			mCurrentMiddleLevelConfig = msg.obj as MiddleLevelConfig;
			mCurrentLevelIndex = msg.arg1;
			StartCrossword();
			break;
		default:
			return false;
		}
		return true;
	}

	private void StartCrossword() {
		LevelConfig level = mCurrentMiddleLevelConfig.levels[mCurrentLevelIndex];
		mCurrentLevelId = level.id;
		GiftUtil.getInstance().CheckGrowthGift(mCurrentLevelId);
		GameData data = GameData.GetInstance();
		data.SetInt("playing_level_id", mCurrentLevelId);
		int versionCode = data.GetIntInArray("level_version_code", mCurrentLevelId);
		//如果关卡版本增加了，则把关卡的已达成的额外单词，特殊单词清零
		if (versionCode != level.versionCode) {
			data.SetStringInArray("level_extra_words", mCurrentLevelId, string.Empty);
			data.SetIntInArray("level_extra_word_count", mCurrentLevelId, 0);
			data.SetIntInArray("level_extra_word_score", mCurrentLevelId, 0);
			data.SetBoolInArray("level_special_word_coin_collected", mCurrentLevelId, false);
			data.SetBoolInArray("level_awing_chest_shown", mCurrentLevelId, false);
			data.SetString("last_level_selected_words", string.Empty);
			data.SetString("last_level_hint_position", string.Empty);
			data.SetIntInArray("level_version_code", mCurrentLevelId, level.versionCode);
		}
		SetPuzzle(level.json, false);
		// Padded to two digits: index 0 gives "Level 01" and index 11 gives "Level 12".
		SceneUtil.SetTitle(gameObject, "Level " + (mCurrentLevelIndex + 1).ToString("00"));
		Sprite landmarkImage =
			ResourceManager.LoadSprite("UIRes/Landmark/landmark_" + mCurrentMiddleLevelConfig.parent.landmark, true);
		SceneUtil.SetImage(SceneUtil.FindChild(gameObject, "Landmark"), landmarkImage);

		// All three guides are scheduled, and each one checks the level id itself, so at most the
		// guide for this level appears.
		const float delay = 0.5f;
		Invoke("ShowGuideNewPlayer", delay);
		Invoke("ShowGuideProps", delay);
		Invoke("ShowGuideSpecialWord", delay);
	}

	public override void OnBackPressed() {
		PushLayer("Pause");
	}

	/// <summary>
	/// Adding nothing, going over KeyDef.GD_MAX_COINS or going below zero makes no change and
	/// returns false. With 10 coins, add -20 is refused and add -5 leaves 5.
	/// </summary>
	public bool AddCoin(int add, bool playSound) {
		if (add == 0) {
			return false;
		}
		if (add > KeyDef.GD_MAX_COINS || mCoins + add > KeyDef.GD_MAX_COINS) {
			return false;
		}
		if (mCoins + add < 0) {
			return false;
		}
		if (playSound) {
			GameMain.PlaySound("get_coin");
		}
		mCoins += add;
		GameData data = GameData.GetInstance();
		data.AddInt("coins", add);
		m_CoinText.text = mCoins + string.Empty;
		// Refreshes the hint price color for the new balance.
		PropUtil.getInstance().SetHintPriceCoinTextColor(mCoins, m_Hint);
		UIAnimationManager.StartAnimation("shake", m_CoinText.transform);
		return true;
	}

	public bool AddCoin(int add) {
		return AddCoin(add, true);
	}

	/// <summary>
	/// Reloads the balance from GameData after something outside this class changed it, and updates
	/// the label only when the value differs.
	/// </summary>
	private void UpdateCoins() {
		GameData data = GameData.GetInstance();
		int coins = data.GetInt("coins");
		if (coins != mCoins) {
			m_CoinText.text = "" + coins;
			mCoins = coins;
			PropUtil.getInstance().SetHintPriceCoinTextColor(mCoins, m_Hint);
		}
	}

	private void OnPurchaseUpdate(bool removeAd, int addCoin, int skuIndex, bool userBuy) {
		if (userBuy) {
			UpdateCoins();
		}
		if(skuIndex == -1) {
			GiftEntranceController controller = m_GiftEntrance.GetComponent<GiftEntranceController>();
			if(controller != null) {
				controller.HidePromotionalGiftDialog();
			}
		}
		// Sku indices 8 to 10 close the growth gift dialog, and index -1 above closes the
		// promotional one.
		if (skuIndex <= 10 && skuIndex >= 8) {
			GiftEntranceController controller = m_GiftEntrance.GetComponent<GiftEntranceController>();
			if(controller != null) {
				controller.HideGroewthGiftDialog();
			}
		}
	}

	private void OnADUpdate(int rewardVideoState, int bannerState, int bannerSize) {
		if (rewardVideoState == AdManager.REWARD_VIDEO_STATE_FINISH) {
			switch (AdManager.videoEntrance) {
			case AdManager.VIDEO_ENTRANCE_SHOP:
				UpdateCoins();
				break;
			// A finished chest video gives a free hint and marks the chest as shown, so
			// ShowAwingChest skips this level from then on.
			case AdManager.VIDEO_ENTRANCE_CROSSWORD_AWING_CHEST:
				m_Panel.Hint(true);
				GameData data = GameData.GetInstance();
				data.SetBoolInArray("level_awing_chest_shown", mCurrentLevelId, true);
				break;
			default:
				break;
			}
		}
	}

	private void OnDestroy() {
		BillingManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
		AdManager.RemoveADUpdateListener(OnADUpdate);
	}
	
	private void ShowGuideNewPlayer() {
		// Shown only on level id 0. If the dialog layer already exists, it is pushed again instead
		// of being created.
		if (mCurrentLevelId == 0 && !PlayerGuide.HasNewPlayerGuideShown()) {
			const string dialogName = "GuideNewPlayer";
			if (!m_GameMain.IsLayerAttached(dialogName)) {
				PlayerGuide.ShowGuideDialog(dialogName, m_GameMain);
			}
			else {
				m_GameMain.PushLayer(dialogName);
			}
		}
	}

	private void ShowGuideProps() {
		if (mCurrentLevelId == 2 && !PlayerGuide.HasPropsGuideShown()) {
			const string dialogName = "GuideProps";
			if (!m_GameMain.IsLayerAttached(dialogName)) {
				Dialog dialog = PlayerGuide.ShowGuideDialog(dialogName, m_GameMain);
				if (dialog != null) {
					dialog.listener = delegate(Dialog clickedDialog, GameObject go) {
						switch (go.name) {
						case "button_negative":
							GameData data = GameData.GetInstance();
							// Closing with the negative button saves that the guide was seen.
							data.SetBool("guide_props", true);
							clickedDialog.Dissmiss();
							break;
						}
					};
				}
			}
			else {
				m_GameMain.PushLayer(dialogName);
			}
		}
	}

	private void ShowGuideSpecialWord() {
		if (mCurrentLevelId == 9 && !PlayerGuide.HasSpecialWordGuideShown()) {
			const string dialogName = "GuideSpecialWord";
			if (!m_GameMain.IsLayerAttached(dialogName)) {
				Dialog dialog = PlayerGuide.ShowGuideDialog(dialogName, m_GameMain);
				if (dialog != null) {
					dialog.listener = delegate(Dialog clickedDialog, GameObject go) {
						switch (go.name) {
						case "button_negative":
							GameData data = GameData.GetInstance();
							data.SetBool("guide_special_word", true);
							clickedDialog.Dissmiss();
							break;
						}
					};
					// Draws a mask around the special word's cells after the dialog is created.
					SetGuideSpecialWordLayout(dialog);
				}
			}
			else {
				m_GameMain.PushLayer(dialogName);
			}
		}
	}

	private void ShowGuideExtraWords() {
		if (!PlayerGuide.HasExtraWordsGuideShown()) {
			Dialog dialog = PlayerGuide.ShowGuideDialog("GuideExtraWords", m_GameMain);
			if (dialog != null) {
				dialog.listener = delegate(Dialog clickedDialog, GameObject go) {
					switch (go.name) {
					case "button_negative":
						GameData data = GameData.GetInstance();
						data.SetBool("guide_extra_words", true);
						// Also updates the cached flag read in OnExtraWord, so the guide does not
						// open again during this session.
						mExtraWordGuideShown = true;
						clickedDialog.Dissmiss();
						break;
					}
				};
				RectTransform tf = SceneUtil.FindChildRectTransform(transform, "extra_words");
				dialog.AddMaskAround(tf, Vector2.zero, null);
			}
		}
	}

	public override void OnTranslucentShow() {
		SupportMain.CheckRedeem(m_GameMain, OnRedeem);
	}

	/// <summary>
	/// Only up to 5 coins fly. Any amount above that is added at once, so a value of 12 adds 7 now
	/// and animates 5 coins with OnAwingCoinReach as the listener.
	/// </summary>
	public void OnRedeem(string type, int value) {
		switch (type) {
		case "coin":
			int animatedCoins = value;
			if (value > 5) {
				AddCoin(value - 5);
				animatedCoins = 5;
			}
			CoinUtil.PlayAwingCoinAnim(gameObject, m_CoinIcon, m_AwingCoin, animatedCoins, OnAwingCoinReach);
			break;
		}
	}

	public override void OnShow() {
		GameMain.PlayBgm("game_bgm");
		GameData data = GameData.GetInstance();
		int coins = data.GetInt("coins");
		// Syncs the balance that other layers may have changed while this one was hidden.
		if (coins != mCoins) {
			m_CoinText.text = "" + coins;
			mCoins = coins;
		}
		AdManager.ShowBanner();
		bool showedAwingChest = data.GetBoolInArray("level_awing_chest_shown", mCurrentLevelId);
		// The chest countdown starts after one second so that StartAwingChestTimer can check the
		// object is active first.
		Invoke("StartAwingChestTimer",1.0f);
		PropUtil.getInstance().RegisterHintTimer(m_Hint);
		PropUtil.getInstance().StartCheckPromotionalHint();
		PropUtil.getInstance().SetHintPriceCoinTextColor(coins, m_Hint);
		m_GiftEntrance.GetComponent<GiftEntranceController>().OnShow();
	}

	public override void OnHide() {
		// Tears down the chest, and the -1 marks that no level is being played.
		DestroyAwingChest();
		GameData data = GameData.GetInstance();
		data.SetInt("playing_level_id", -1);
	}

	/// <summary>
	/// Puts the top, left and bottom masks on the special word's first cell and the right mask on
	/// its last cell, with 20x20 padding. Nothing is added if the word's cells are not found.
	/// </summary>
	private void SetGuideSpecialWordLayout(Dialog dialog) {
		Vector2 size = new Vector2(20, 20);
		string specialWord = m_Panel.GetSpecialWord();
		List<LetterCell> cells = new List<LetterCell>();
		bool found = m_Panel.GetWordCells(specialWord, cells);
		if (found) {
			RectTransform firstCellRt = cells[0].transform as RectTransform;
			RectTransform lastCellRt = cells[cells.Count - 1].transform as RectTransform;
			dialog.AddMask(firstCellRt, size, MaskType.Top);
			dialog.AddMask(firstCellRt, size, MaskType.Left);
			dialog.AddMask(lastCellRt, size, MaskType.Right);
			dialog.AddMask(firstCellRt, size, MaskType.Bottom);
		}
	}

	public void ShowMotivateWord(int type) {
		MotivateWordUtil.ShowMotivateWord(type, gameObject, m_RewardWordBg, m_RewardWord);
	}

	private void ShowAwingChest(int levelId) {
		// The chest appears only from level id 12 onward and at most until its video reward has
		// been taken on that level.
		if (levelId < AWING_CHEST_START_LEVEL) {
			return;
		}
		GameData data = GameData.GetInstance();
		bool showedAwingChest = data.GetBoolInArray("level_awing_chest_shown", levelId);
		if (showedAwingChest) {
			return;
		}
		// The chest is created once and reused. Its controller gets references back to GameMain
		// and to this layer on every call.
		if (mAwingChest == null) {
			mAwingChest = Object.Instantiate(m_AwingChestPrefab, gameObject.transform);
			SceneUtil.AttachNguiButton(mAwingChest, OnClick, false);
		}
		AwingChestController controler = mAwingChest.GetComponent<AwingChestController>();
		controler.m_GameMain = m_GameMain;
		controler.m_CrosswordMain = this;
		AppUtils.Upload101("word_hintbox_show", string.Empty, string.Empty, mCurrentLevelId, true);
	}

	/// <summary>
	/// Pauses the chest animation while the dialog is open. Declining resumes it, and accepting
	/// starts the reward video, whose result comes back through OnADUpdate.
	/// </summary>
	private void ShowAwingChestDialog(int entrance, AwingChestController controler, int currentLevelId) {
		controler.stopAnim();
		GeneralDialog dialog = GeneralDialog.ShowGeneralDialog("AwingChestDialog", m_GameMain);
		dialog.listener = delegate(Dialog clickedDialog, GameObject go) {
			switch (go.name) {
				case "button_negative":
					dialog.Dissmiss();
					controler.playAnim();
					break;
				case "button_positive":
					AppUtils.Upload101("word_hintbox_watch", string.Empty, string.Empty, currentLevelId, true);
					dialog.Dissmiss();
					if (m_GameMain.m_AdManager.WatchVideo(entrance, currentLevelId, controler)) {
						controler.OnAnimFinish();
					}
					break;
			}
		};
	}

	/// <summary>
	/// Hands cleanup to the controller's OnAnimFinish and drops the reference, so the next
	/// ShowAwingChest creates a new chest.
	/// </summary>
	private void DestroyAwingChest() {
		if (mAwingChest == null) {
			return;
		}
		AwingChestController controler = mAwingChest.GetComponent<AwingChestController>();
		controler.OnAnimFinish();
		mAwingChest = null;
	}

	private void StartAwingChestTimer() {
		// Unity cannot start a coroutine on an inactive object, so the countdown is skipped when
		// this layer is not active.
		if (gameObject.activeInHierarchy) {
			mAwingChestCoroutine = WaitAndShowAwingChest(AWING_CHEST_SHOW_DURATION);	
			StartCoroutine(mAwingChestCoroutine);
		}
	}

	private IEnumerator WaitAndShowAwingChest(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		ShowAwingChest(mCurrentLevelId);
	}

	/// <summary>
	/// Raises the extra_words button and the gift entrance by the banner height so the banner does
	/// not cover them, and reports the change as handled.
	/// </summary>
	public override bool OnBannerChange(int bannerHeight) {
		RectTransform rt = SceneUtil.FindChildRectTransform(transform, "extra_words");
		RectTransform giftEntranceRt = m_GiftEntrance.transform as RectTransform;
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, bannerHeight);
		giftEntranceRt.anchoredPosition = new Vector2(giftEntranceRt.anchoredPosition.x, bannerHeight);
		return true;
	}

	public int GetCurrentLevelId() {
		return mCurrentLevelId;
	}
}
