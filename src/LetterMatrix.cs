/*
 * Runs a letter-grid word game on a Unity UI. It fills a rows-by-columns grid of pooled letter
 * objects, lets the player drag through neighbouring cells to spell a word, and checks that word
 * against a trie built from a dictionary. A valid word fades its letters, and the letters above
 * then fall under a small physics step while new random letters drop in from a hidden spawn row.
 * mMap is the shared grid state, and mGameState gates the handlers: Normal accepts drags, Touching
 * tracks one, Fading waits on timed Invoke callbacks, Falling runs UpdateFalling every frame, and
 * Shuffling blocks input. Awake must run before StartGame, and StartGame before any drag.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class LetterMatrix : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public int m_Rows = 8;
	public int m_Cols = 7;
	/// <summary>
	/// Extra map rows above the visible grid. StartGame raises it to at least 1, because
	/// PrepareTopRow and UpdateFalling read and write the spawn row at index m_Rows.
	/// </summary>
	public int m_ExtTopRows = 1;
	public int m_LetterWidth = 160;
	public int m_LetterHeight = 160;
	public GameObject m_LetterPrefab;
	public RectTransform m_LetterContainer;
	public GameObject m_CurrentWord;
	public CameraScissor m_LetterCameraScissor;

	public Sprite[] m_LetterImages;
	public TextAsset m_DictionaryText;
	public TextAsset m_LargeDictionaryText;

	public float m_FallingTime = 0.35f;
	public float m_LetterInvMass = 1f;

	public OnLetterMatrixWordRemoved onLetterMatrixWordRemoved {
		get; set;
	}

	public OnLetterMatrixStopFalling onLetterMatrixStopFalling {
		get; set;
	}

	public OnLetterMatrixWordFailed onLetterMatrixWordFailed {
		get; set;
	}

	public OnLetterMatrixNoHint onLetterMatrixNoHint {
		get; set;
	}

	public int m_Seed = 1001;
	public bool guideShowing { get; set; }

	public const int MIN_WORD_LENGTH = 3;
	public const int MAX_WORD_LENGTH = 8;
	/// <summary>
	/// Number of collision passes in each falling step; it also sets the ground box height,
	/// measured in letter heights.
	/// </summary>
	const int COLLIDE_TEST_PASS = 4;
	/// <summary>
	/// Marks a cell that has no letter yet. AcquireLetter sets it, and MakeLetters and MakeWord
	/// treat such a cell as free to write.
	/// </summary>
	const char SPACE = '#';
	const int UI_LAYER = 5;
	/// <summary>
	/// Layer given to letters outside rows 0 to m_Rows-1, such as those in the spawn row; letters
	/// inside those rows use UI_LAYER.
	/// </summary>
	const int SCISSOR_LAYER = 8;
	public GameObject m_ScoreTextContainer;
	public Animator m_ScoreTextAnimator;

	List<MatrixLetter> mTouchingLetters = new List<MatrixLetter>();
	List<MatrixLetter> mFadedLetters = new List<MatrixLetter>();
	List<MatrixLetter> mLetterPool = new List<MatrixLetter>();
	AABox m_Ground;
	float mLetterContainerPaddingBottom = float.NaN;
	string mCurrentWord = string.Empty;
	Vector2 mTouchPos = new Vector2();
	/// <summary>
	/// The drag direction updates only after the pointer moves max(letter width, height) divided by
	/// this value; with 160 and 16 that is 10 units.
	/// </summary>
	int mTouchSlopDivide = 16;
	Vector2 mLastAcceptedTouchPos = new Vector2();
	Vector2 mTouchDirection = new Vector2();
	/// <summary>
	/// Grid of letters indexed [row, col], with row 0 at the bottom. Rows at or above m_Rows are
	/// spawn rows, and null means an empty cell.
	/// </summary>
	MatrixLetter[,] mMap;
	MatrixLetter[,] mOldMap;
	/// <summary>
	/// Every visible (row, col) pair stored as a Vector2 in random order. StartGame nulls it so it
	/// is reallocated when the grid size changes.
	/// </summary>
	Vector2[] mShuffledIndices;
	Canvas mCanvas;
	GameState mGameState;
	Vector2 mGravity;
	int mLetterId;
	bool mDimming;
	/// <summary>
	/// Chance that MakeLetters lays a whole candidate word from a blank cell instead of writing
	/// only the word's first letter.
	/// </summary>
	float mMakeWordProbability = 0.75f;
	/// <summary>
	/// Words from m_DictionaryText, used as each letter's candidate word. AcquireLetter indexes
	/// this list, so Awake must fill it first.
	/// </summary>
	List<string> mInitLayoutWords = new List<string>();
	private static readonly char[] WORD_SPLITOR = new char[]{ '|' };

	/// <summary>
	/// Cumulative thresholds ending at 1, one per letter from 'a' upward; RandomLetter returns the
	/// first letter whose threshold is not below a uniform random value.
	/// </summary>
	static readonly float[] sLetterFrequency = new float[] {
		7.54502914e-02f, 9.71475765e-02f, 1.35794200e-01f, 1.81531001e-01f,
		3.00221493e-01f, 3.16807708e-01f, 3.50642738e-01f, 3.77078987e-01f,
		4.47626890e-01f, 4.50232432e-01f, 4.64948426e-01f, 5.18129452e-01f,
		5.45736773e-01f, 6.08014416e-01f, 6.68276513e-01f, 6.99306352e-01f,
		7.00886107e-01f, 7.74012271e-01f, 8.57378914e-01f, 9.17686457e-01f,
		9.51703059e-01f, 9.62170484e-01f, 9.75506467e-01f, 9.78284499e-01f,
		9.97022326e-01f, 1f
	};

	/// <summary>
	/// Four-way steps used when laying words: index 0 is +col, 1 is +row (up), 2 is -col and 3 is
	/// -row.
	/// </summary>
	static readonly int[] DR4 = { 0, 1, 0, -1 };
	static readonly int[] DC4 = { 1, 0, -1, 0 };
	/// <summary>
	/// Eight-way steps that turn 45 degrees counter-clockwise from +col, so index k matches an
	/// angle of 45*k degrees. Drag prediction, the word search and the hint arrows all rely on this
	/// order.
	/// </summary>
	static readonly int[] DR8 = { 0, 1, 1, 1, 0, -1, -1, -1 };
	static readonly int[] DC8 = { 1, 1, 0, -1, -1, -1, 0, 1 };

	const bool DIR8_WHEN_MAKE_LETTER = false;
	TrieTree mTrieTree;
	TrieTree mLargeTrieTree;
	bool[,] mVisited;
	/// <summary>
	/// For each word length, the start cell and direction string of the best hint found; only
	/// lengths MIN_WORD_LENGTH to MAX_WORD_LENGTH are filled.
	/// </summary>
	int[] mSearchResultRows = new int[MAX_WORD_LENGTH + 2];
	int[] mSearchResultCols = new int[MAX_WORD_LENGTH + 2];
	string[] mSearchResultDirs = new string[MAX_WORD_LENGTH + 2];
	Transform mArrowsContainer;
	RectTransform mLettersRect;
	/// <summary>
	/// Best result of the current SearchWord run: a turn-count digit followed by one direction
	/// digit per step, so its length equals the word's letter count.
	/// </summary>
	string mSearchResultCurCellDirs;

	void Awake() {
		mCanvas = GameObject.Find("/Canvas").GetComponent<Canvas>();
		// Downward acceleration given to falling letters; with the defaults (height 160, time
		// 0.35) it comes to about (0, -51.1).
		mGravity = new Vector2(0f, -Mathf.Sqrt(2 * m_LetterHeight) / m_FallingTime);

		GameObject groundObj = new GameObject("ground_box");
		groundObj.AddComponent<RectTransform>();
		groundObj.transform.SetParent(transform);
		m_Ground = groundObj.AddComponent<AABox>();

		mArrowsContainer = SceneUtil.FindChildTransform(transform, "arrows");
		mLettersRect = SceneUtil.FindChildRectTransform(transform, "letters_rect");
		// The large trie must load first, because LoadTrieTree keeps a word from m_DictionaryText
		// only when mLargeTrieTree already holds it.
		mLargeTrieTree = LoadTrieTree(m_LargeDictionaryText);
		mTrieTree = LoadTrieTree(m_DictionaryText);
	}

	void Start() {
	}

	/// <summary>
	/// Takes a letter from the pool, or creates one with the next id when the pool is empty. It
	/// then gives the letter a random candidate word and direction and blanks it to SPACE. A new
	/// letter's row stays -1 until ResetLetter places it.
	/// </summary>
	MatrixLetter AcquireLetter() {
		MatrixLetter letter;
		if (mLetterPool.Count <= 0) {
			GameObject letterObject = Instantiate(m_LetterPrefab, m_LetterContainer);
			letter = letterObject.GetComponent<MatrixLetter>();
			letter.mLetterImages = m_LetterImages;
			letter.id = mLetterId++;
			letter.m_Width = m_LetterWidth;
			letter.m_Height = m_LetterHeight;
			letter.row = -1;
		} else {
			letter = mLetterPool[mLetterPool.Count - 1];
			mLetterPool.RemoveAt(mLetterPool.Count - 1);
			letter.state = MatrixLetterState.Normal;
		}
		int index = UnityEngine.Random.Range(0, mInitLayoutWords.Count);
		letter.candidateWord = mInitLayoutWords[index].ToLower();
		letter.candidateDirection = UnityEngine.Random.Range(0, DR4.Length);
		letter.letter = SPACE;
		letter.gameObject.SetActive(true);
		letter.dim = mDimming;
		return letter;
	}

	/// <summary>
	/// Rebuilds the board. A non-empty mapString is a '|'-separated list of rows, top row first:
	/// "cat|dog" makes a 2x3 grid with "cat" in row 1 and "dog" in row 0. The first row's length
	/// sets the column count, and cells past the end of a shorter row get 'z'. Without mapString,
	/// m_Rows and m_Cols stay as they are and MakeLetters fills the grid.
	/// </summary>
	public void StartGame(string mapString) {
		string[] wordList = null;
		if (!System.String.IsNullOrEmpty(mapString)) {
			wordList = mapString.Trim().ToLower().Split(WORD_SPLITOR);
			this.m_Rows = wordList.Length;
			if (this.m_Rows <= 0) {
				return;
			}
			this.m_Cols = wordList[0].Length;
			// An empty first row, as in "|abc", returns before anything is reset, so the old board
			// stays.
			if (this.m_Cols <= 0) {
				return;
			}
		}

		// Old letter objects are destroyed, not pooled, so the pool and the touch lists are
		// cleared along with them.
		SceneUtil.DestroyChildrenByTag(m_LetterContainer.gameObject, "DynamicAttach");
		mMap = null;
		mShuffledIndices = null;
		mOldMap = null;
		mLetterPool.Clear();
		mTouchingLetters.Clear();
		mFadedLetters.Clear();
		mGameState = GameState.Normal;
		mCurrentWord = string.Empty;
		m_CurrentWord.SetActive(false);

		// Seeding makes the layout, the candidate words and the shuffles repeat for the same
		// m_Seed.
		UnityEngine.Random.InitState(m_Seed);

		// Fits the grid into the container, with the scale capped at 1.5. For a 1120x1600
		// container and 7x8 letters of 160, the scale is min(1, 1.25) = 1. That leaves offset 1600
		// - 1280 = 320, so the bottom edge is lifted by 160.
		float scaleFactorW = m_LetterContainer.rect.width / (m_LetterWidth * m_Cols);
		float scaleFactorH = m_LetterContainer.rect.height / (m_LetterHeight * m_Rows);
		float scaleFactor = Mathf.Min(scaleFactorW, scaleFactorH);
		scaleFactor = Math.Min(scaleFactor, 1.5f);
		m_LetterContainer.localScale = new Vector3(scaleFactor, scaleFactor, 1);
		float offset = m_LetterContainer.rect.height - m_LetterHeight * m_Rows * scaleFactor;
		// The bottom padding is captured only on the first call, so repeated StartGame calls
		// keep adding offset/2 to the first value instead of piling offsets up.
		if (float.IsNaN(mLetterContainerPaddingBottom)) {
			mLetterContainerPaddingBottom = m_LetterContainer.offsetMin.y;
		}
		m_LetterContainer.offsetMin = new Vector2(m_LetterContainer.offsetMin.x, mLetterContainerPaddingBottom + offset / 2);

		// The ground spans the grid width, and its position is half its height below y = 0, where
		// the bottom edge of row 0 lies.
		m_Ground.m_Width = m_LetterWidth * m_Cols;
		m_Ground.m_Height = m_LetterHeight * COLLIDE_TEST_PASS;
		m_Ground.position = new Vector2(0, -m_Ground.m_Height / 2);

		float scissorW = m_LetterWidth * m_Cols;
		float scissorH = m_LetterHeight * m_Rows;
		// The scissor rectangle covers only the visible rows, from y = 0 to rows*height, centred
		// on x = 0.
		var scissorRect = new Rect(-scissorW / 2, 0f, scissorW, scissorH);
		m_LetterCameraScissor.SetScissorRect(m_LetterContainer, scissorRect);

		mLettersRect.anchoredPosition = Vector2.zero;
		mLettersRect.sizeDelta = scissorRect.size;

		m_ExtTopRows = Mathf.Max(1, m_ExtTopRows);
		mMap = new MatrixLetter[m_Rows + m_ExtTopRows, m_Cols];
		mVisited = new bool[m_Rows, m_Cols];
		mLetterId = 0;
		for (int i = 0; i < m_Rows; i++) {
			for (int j = 0; j < m_Cols; j++) {
				MatrixLetter letter = AcquireLetter();
				mMap[i, j] = letter;
				ResetLetter(letter, i, j);
			}
		}

		if (wordList != null) {
			for (int i = 0; i < m_Rows; i++) {
				for (int j = 0; j < m_Cols; j++) {
					MatrixLetter letter = mMap[i, j];
					// Map row 0 is the bottom row, so the last listed word fills it.
					char letterChar = (j < wordList[m_Rows - 1 - i].Length) ? wordList[m_Rows - 1 - i][j] : 'z';
					letter.letter = letterChar;
				}
			}
		} else {
			MakeLetters();
		}

		// Looks for a hint right away; if the new board has no word, this shuffles it.
		Hint(false);
		m_ScoreTextContainer.SetActive(false);
		guideShowing = false;
	}

	/// <summary>
	/// Snaps a letter to its cell centre and stops it. x is centred on the grid and y is (i + 0.5)
	/// heights: with 7 columns of 160, cell (0, 0) sits at (-480, 80). Zero inverse mass and zero
	/// acceleration keep the letter still until UpdateFalling or PrepareTopRow sets them again.
	/// </summary>
	void ResetLetter(MatrixLetter letter, int i, int j) {
		letter.row = i;
		letter.col = j;
		float x = (j - (m_Cols - 1) / 2f) * m_LetterWidth;
		float y = (i + 0.5f) * m_LetterHeight;
		letter.position = new Vector2(x, y);
		letter.accerlation = Vector2.zero;
		letter.m_InvMass = 0;
		letter.touchableInGuide = false;

		int layer = 0 <= letter.row && letter.row < m_Rows ? UI_LAYER : SCISSOR_LAYER;
		SceneUtil.SetLayerInViewTree(letter.transform, layer);
	}

	/// <summary>
	/// A drag starts only from Normal, so drags during fading, falling or shuffling are ignored.
	/// The NaN x means no touch position has been accepted yet. OnDrag runs at once so the cell
	/// under the first touch is picked up.
	/// </summary>
	public virtual void OnBeginDrag(PointerEventData eventData) {
		if (mGameState != GameState.Normal) {
			return;
		}
		mGameState = GameState.Touching;
		ClearTouchingLetters();
		mLastAcceptedTouchPos.Set(float.NaN, 0);
		mTouchDirection = Vector2.zero;
		mCurrentWord = string.Empty;

		OnDrag(eventData);
	}

	/// <summary>
	/// Updates the selected path. It finds the letter under the pointer, then adds it, steps back
	/// one letter, ignores it, or ends the drag on an invalid move. mCurrentWord must stay in step
	/// with mTouchingLetters, with one character per letter.
	/// </summary>
	public virtual void OnDrag(PointerEventData eventData) {
		if (mGameState != GameState.Touching) {
			return;
		}
		int lenBefore = mTouchingLetters.Count;
		string lastWord = mCurrentWord;

		RectTransformUtility.ScreenPointToLocalPointInRectangle(m_LetterContainer.transform as RectTransform, eventData.position, mCanvas.worldCamera, out mTouchPos);
		if (float.IsNaN(mLastAcceptedTouchPos.x)) {
			mLastAcceptedTouchPos = mTouchPos;
		}
		Vector2 deltaPos = mTouchPos - mLastAcceptedTouchPos;
		// Movement below the slop is ignored. A larger move adds its unit vector to
		// mTouchDirection, which is then renormalised, so the direction leans toward recent
		// motion.
		if (deltaPos.magnitude >= Mathf.Max(m_LetterWidth, m_LetterHeight) / mTouchSlopDivide) {
			mLastAcceptedTouchPos = mTouchPos;
			deltaPos.Normalize();
			mTouchDirection += deltaPos;
			mTouchDirection.Normalize();
		}
		
		bool incorrectPath = false;

		MatrixLetter letter = null;
		// Takes the first letter whose hit circle contains the pointer; letters in the spawn row
		// never hit.
		foreach (var mapLetter in mMap) {
			if (mapLetter != null && IsHitLetter(mapLetter, mTouchPos)) {
				letter = mapLetter;
				break;
			}
		}

		// Runs at most once and serves only as a break target. The checks apply when a letter is
		// already selected and a letter is under the pointer.
		while (lenBefore > 0 && letter != null) {
			MatrixLetter preLetter = mTouchingLetters[lenBefore - 1];
			int deltaRow = Mathf.Abs(preLetter.row - letter.row);
			int deltaCol = Mathf.Abs(preLetter.col - letter.col);
			if (deltaRow > 1 || deltaCol > 1) {
				incorrectPath = true;
				break;
			}
			// Rounds the drag direction to the nearest of the eight 45-degree directions: (0, 1)
			// gives 90 degrees, index 2, and predicts the cell one row up. If that cell exists and
			// is not the letter hit, the hit is dropped, so brushing the corner of a diagonal
			// neighbour does not select it.
			float angle = Mathf.Atan2(mTouchDirection.y, mTouchDirection.x) * (180f / Mathf.PI);
			int dir8 = (Mathf.RoundToInt(angle / 45f) + 8) % 8;
			int nextRow = preLetter.row + DR8[dir8];
			int nextCol = preLetter.col + DC8[dir8];
			if (0 <= nextRow && nextRow < m_Rows && 0 <= nextCol && nextCol < m_Cols && letter != mMap[nextRow, nextCol]) {
				letter = null;
				break;
			}
			// If the pointer hits an already selected letter that is the one before the last, the
			// last letter is dropped and reset to Normal. Any other selected letter ends the drag.
			// Staying on the last letter changes nothing.
			if (preLetter != letter && letter.state != MatrixLetterState.Normal) {
				if (lenBefore > 1) {
					MatrixLetter prePreLetter = mTouchingLetters[lenBefore - 2];
					if (prePreLetter == letter) {
						mTouchingLetters.RemoveAt(lenBefore - 1);
						lastWord = lastWord.Substring(0, lenBefore - 1);
						preLetter.state = MatrixLetterState.Normal;
						break;
					}
				}
				incorrectPath = true;
			}
			break;
		}
		if (incorrectPath) {
			OnEndDrag(eventData);
		} else if (letter != null && letter.state == MatrixLetterState.Normal) {
			mTouchingLetters.Add(letter);
			letter.state = MatrixLetterState.Touching;
			mTouchDirection = Vector2.zero;
			lastWord += letter.letter;
		}
		if (mCurrentWord != lastWord) {
			mCurrentWord = lastWord;
			SceneUtil.SetText(m_CurrentWord, lastWord.ToUpper());
			m_CurrentWord.SetActive(true);
		}
	}

	/// <summary>
	/// Checks the selected letters against the large dictionary. A valid word fades its letters,
	/// dims the rest and shows "+score" if the callback returns more than zero. After 1 s
	/// OnLetterFadeAnimationEnd starts the fall, and after 1.66 s RemoveFadedLetters pools the
	/// letters. An invalid word returns to Normal after 0.7 s. Invoke finds these methods by name,
	/// so renaming them breaks the timing.
	/// </summary>
	public virtual void OnEndDrag(PointerEventData eventData) {
		if (mGameState != GameState.Touching) {
			return;
		}
		mGameState = GameState.Fading;
		string curWord = string.Empty;
		foreach (var letter in mTouchingLetters) {
			curWord += letter.letter;
		}
		bool rightWord = mLargeTrieTree.Query(curWord);
		if (rightWord) {
			HideArrows();
			foreach (var letter in mTouchingLetters) {
				if (letter.state == MatrixLetterState.Touching) {
					letter.state = MatrixLetterState.Fading;
				}
			}
			// While mDimming is set, letters made by AcquireLetter are dimmed too.
			mDimming = true;
			foreach (var letter in mMap) {
				if (letter != null && letter.state == MatrixLetterState.Normal) {
					letter.dim = true;
				}
			}

			if (onLetterMatrixWordRemoved != null) {
				int score = onLetterMatrixWordRemoved(curWord);
				if (score > 0) {
					MatrixLetter lastTouchedLetter = mTouchingLetters[mTouchingLetters.Count - 1];
					Vector2 scorePos = (lastTouchedLetter.transform as RectTransform).anchoredPosition;
					(m_ScoreTextContainer.transform as RectTransform).anchoredPosition = scorePos;
					SceneUtil.SetTitle(m_ScoreTextContainer, "+" + score);
					m_ScoreTextContainer.SetActive(true);
					m_ScoreTextAnimator.SetTrigger("show");
				}
			}
			Invoke("OnLetterFadeAnimationEnd", 1.0f);
			Invoke("RemoveFadedLetters", 1.66f);
		} else {
			foreach (var letter in mTouchingLetters) {
				if (letter.state == MatrixLetterState.Touching) {
					letter.state = MatrixLetterState.WrongWord;
				}
			}
			if (onLetterMatrixWordFailed != null) {
				onLetterMatrixWordFailed(curWord);
			}
			m_CurrentWord.SetActive(false);
			Invoke("OnWrongWordAnimationEnd", 0.7f);
		}
	}

	/// <summary>
	/// Restores the wrong-word letters; mTouchingLetters is kept until the next drag clears it.
	/// </summary>
	void OnWrongWordAnimationEnd() {
		foreach (var letter in mTouchingLetters) {
			if (letter.state == MatrixLetterState.WrongWord) {
				letter.state = MatrixLetterState.Normal;
			}
		}
		mGameState = GameState.Normal;
	}

	void OnScoreTextAnimationEnd() {
		m_ScoreTextContainer.SetActive(false);
	}

	/// <summary>
	/// Empties the faded letters' cells so UpdateFalling sees gaps, and holds those letters until
	/// RemoveFadedLetters pools them.
	/// </summary>
	void OnLetterFadeAnimationEnd() {
		foreach (var letter in mTouchingLetters) {
			if (letter.state == MatrixLetterState.Fading) {
				mMap[letter.row, letter.col] = null;
				mFadedLetters.Add(letter);
			}
		}
		m_CurrentWord.SetActive(false);
		mGameState = GameState.Falling;
	}

	/// <summary>
	/// Ends the dimming and returns faded letters, hidden, to the pool; AcquireLetter sets them
	/// back to Normal when they are reused.
	/// </summary>
	void RemoveFadedLetters() {
		mDimming = false;
		foreach (var letter in mMap) {
			if (letter != null) {
				letter.dim = false;
			}
		}

		foreach (var letter in mFadedLetters) {
			if (letter.state == MatrixLetterState.Fading) {
				letter.dim = false;
				letter.gameObject.SetActive(false);
				mLetterPool.Add(letter);
			}
		}
		mFadedLetters.Clear();
	}

	/// <summary>
	/// Only Touching letters go back to Normal; letters that are fading or marked wrong keep their
	/// state.
	/// </summary>
	public void ClearTouchingLetters() {
		foreach (var letter in mTouchingLetters) {
			if (letter.state == MatrixLetterState.Touching) {
				letter.state = MatrixLetterState.Normal;
			}
		}
		mTouchingLetters.Clear();
	}

	/// <summary>
	/// A touch hits a letter when it lies within half the larger letter side of the letter's
	/// centre, which is 80 units for 160-unit letters. While guideShowing is set, only cells marked
	/// by SetCellTouchable accept touches.
	/// </summary>
	public bool IsHitLetter(MatrixLetter letter, Vector2 touchPos) {
		if (letter.row >= m_Rows) {
			return false;
		}
		if (guideShowing && !letter.touchableInGuide) {
			return false;
		}
		var dist = letter.position - touchPos;
		float letterSize = Mathf.Max(m_LetterWidth, m_LetterHeight);
		return dist.magnitude < letterSize * 0.5f;
	}

	void Update() {
		if (mGameState == GameState.Falling) {
			// The step is a fixed 0.16 each frame, not the frame time.
			float dt = 0.16f;
			UpdateFalling(dt);
		}
	}

	/// <summary>
	/// Runs one step of the fall: start letters over gaps falling, feed the spawn row, move falling
	/// letters, resolve collisions, then reassign cells by position. Letters that have stopped near
	/// their cell centre land. When none is still falling, it returns to Normal, looks for a hint
	/// and fires the stop-falling callback.
	/// </summary>
	void UpdateFalling(float dt) {
		// Rows go bottom up, so one gap starts a whole column in a single pass. Clearing (0, j)
		// makes (1, j) fall; then (2, j) sees a falling letter below it and falls too.
		for (int i = 0; i < m_Rows; i++) {
			for (int j = 0; j < m_Cols; j++) {
				MatrixLetter letter = mMap[i, j];
				if (letter == null || letter.state != MatrixLetterState.Normal) {
					continue;
				}
				bool belowEmpty = i > 0 && (mMap[i - 1, j] == null || mMap[i - 1, j].state == MatrixLetterState.Falling);
				if (belowEmpty) {
					letter.state = MatrixLetterState.Falling;
					letter.accerlation = mGravity;
					letter.m_InvMass = m_LetterInvMass;
				}
			}
		}

		PrepareTopRow();
		foreach (var letter in mMap) {
			if (letter == null || letter.state != MatrixLetterState.Falling) {
				continue;
			}
			letter.UpdatePosition(dt);
		}

		// In each pass, every pair of mapped letters is tested once, from the letter with the
		// higher id, and then each letter is tested against the ground.
		for (int t = 0; t < COLLIDE_TEST_PASS; t++) {
			for (int i = m_Rows; i >= 0; i--) {
				for (int j = 0; j < m_Cols; j++) {
					MatrixLetter letter = mMap[i, j];
					if (letter == null) {
						continue;
					}
					foreach (var other in mMap) {
						if (other == null || letter.id <= other.id) {
							continue;
						}
						letter.CollisionTest(other);
					}
					letter.CollisionTest(m_Ground);
				}
			}
		}

		// Works out each letter's cell from its position, the inverse of ResetLetter: y = 250 with
		// height 160 gives round(1.5625 - 0.5) = 1, so row 1. A letter moves only into an empty
		// cell at or below its current row.
		for (int i = 0; i <= m_Rows; i++) {
			for (int j = 0; j < m_Cols; j++) {
				MatrixLetter letter = mMap[i, j];
				if (letter == null) {
					continue;
				}
				int predCol = Mathf.RoundToInt(letter.position.x / m_LetterWidth + (m_Cols - 1) / 2f);
				int predRow = Mathf.RoundToInt(letter.position.y / m_LetterHeight - 0.5f);
				if (0 <= predRow && predRow <= m_Rows && 0 <= predCol && predCol < m_Cols && mMap[predRow, predCol] == null && predRow <= letter.row) {
					letter.row = predRow;
					letter.col = predCol;
					mMap[predRow, predCol] = letter;
					mMap[i, j] = null;
				}
			}
		}
		// A falling letter lands once IsStopped holds and it is within 2 units of its cell centre,
		// and it is snapped to that centre. Any other falling letter keeps the step running.
		bool stopFalling = true;
		foreach (var letter in mMap) {
			if (letter == null || letter.state != MatrixLetterState.Falling) {
				continue;
			}
			var predCol = letter.col - (m_Cols - 1) / 2f;
			var predRow = letter.row + 0.5f;
			var predict = new Vector2(predCol * m_LetterWidth, predRow * m_LetterHeight);
			if (letter.IsStopped()) {
				var len = letter.position - predict;
				if (len.magnitude < 2) {
					letter.state = MatrixLetterState.Landed;
					letter.accerlation = Vector2.zero;
					letter.m_InvMass = 0;
					letter.position = predict;

					// avoid enlarging letters from falling state.
					int layer = 0 <= letter.row && letter.row < m_Rows ? UI_LAYER : SCISSOR_LAYER;
					SceneUtil.SetLayerInViewTree(letter.transform, layer);
					continue;
				}
			}
			stopFalling = false;
		}
		// mGameState must be Normal before Hint is called, because ShuffleLetters does nothing
		// outside Normal.
		if (stopFalling) {
			mGameState = GameState.Normal;
			foreach (var letter in mMap) {
				if (letter == null) {
					continue;
				}
				letter.state = MatrixLetterState.Normal;
				letter.dim = false;
			}
			Hint(false);
			if (onLetterMatrixStopFalling != null) {
				onLetterMatrixStopFalling();
			}
		}
		foreach (var letter in mMap) {
			if (letter == null) {
				continue;
			}
			letter.UpdateUIPosition();
		}
	}

	/// <summary>
	/// Feeds each column from the spawn row at index m_Rows. This happens when the top visible cell
	/// is empty, or its letter is falling and has reached or passed its cell centre. A spawn letter
	/// is then made if missing, put one row above the grid and dropped with the velocity of the
	/// letter below.
	/// </summary>
	void PrepareTopRow() {
		for (int j = 0; j < m_Cols; j++) {
			Vector2 velocity = Vector2.zero;
			MatrixLetter topLetter = mMap[m_Rows - 1, j];
			if (topLetter != null) {
				if (topLetter.state != MatrixLetterState.Falling) {
					continue;
				}
				if (topLetter.position.y > (topLetter.row + 0.5f) * m_LetterHeight) {
					continue;
				}
				velocity = topLetter.velocity;
			}
			if (mMap[m_Rows, j] == null) {
				mMap[m_Rows, j] = AcquireLetter();
				mMap[m_Rows, j].letter = RandomLetter();
			}
			topLetter = mMap[m_Rows, j];
			if (topLetter.state != MatrixLetterState.Falling) {
				ResetLetter(topLetter, m_Rows, j);
				topLetter.velocity = velocity;
				topLetter.state = MatrixLetterState.Falling;
				topLetter.accerlation = mGravity;
				topLetter.m_InvMass = m_LetterInvMass;
			}
		}
	}

	/// <summary>
	/// Walks the cumulative table: a value at or below the first entry gives 'a', and one above the
	/// first but at or below the second gives 'b'.
	/// </summary>
	static char RandomLetter() {
		float f = UnityEngine.Random.value;
		for (int i = 0; i < sLetterFrequency.Length; i++) {
			if (f <= sLetterFrequency[i]) {
				return (char)('a' + i);
			}
		}
		return 'a';
	}
	
	/// <summary>
	/// Reads one word per line, trimmed and lower-cased, and keeps lengths 3 to 8. The small
	/// dictionary keeps only words that are also in the large trie, yet all of its kept-length
	/// words go to mInitLayoutWords. While the large trie loads, mLargeTrieTree is still null and
	/// the first test short-circuits before reading it.
	/// </summary>
	TrieTree LoadTrieTree(TextAsset dictText) {
		TrieTree trie = new TrieTree();
		String[] words = dictText.text.Split('\n');
		foreach (String rawWord in words) {
			if (rawWord == null) {
				continue;
			}
			String word = rawWord.Trim().ToLower();
			if (word.Length < MIN_WORD_LENGTH || word.Length > MAX_WORD_LENGTH) {
				continue;
			}
			if (dictText == m_LargeDictionaryText || mLargeTrieTree.Query(word)) {
				trie.Insert(word);
			}
			if (dictText == m_DictionaryText) {
				mInitLayoutWords.Add(word);
			}
		}
		return trie;
	}

	/// <summary>
	/// Refills the list in row-major order and then reorders it with a Fisher-Yates pass, so every
	/// call starts from the same order and draws on the seeded generator.
	/// </summary>
	void ShuffleIndices() {
		if (mShuffledIndices == null) {
			mShuffledIndices = new Vector2[m_Rows * m_Cols];
			for (int i = 0, index = 0; i < m_Rows; i++) {
				for (int j = 0; j < m_Cols; j++, index++) {
					mShuffledIndices[index] = Vector2.zero;
				}
			}
		}
		for (int i = 0, index = 0; i < m_Rows; i++) {
			for (int j = 0; j < m_Cols; j++, index++) {
				mShuffledIndices[index].Set(i, j);
			}
		}

		// Shuffle completely.
		for (int i = mShuffledIndices.Length - 1; i > 0; i--) {
			int other = UnityEngine.Random.Range(0, i + 1);
			var tmp = mShuffledIndices[i];
			mShuffledIndices[i] = mShuffledIndices[other];
			mShuffledIndices[other] = tmp;
		}
	}
	
	/// <summary>
	/// Visits cells in random order and fills each blank one, either with its whole candidate word
	/// or with that word's first letter. MakeWord always writes a blank start cell, so every
	/// visible cell holds a letter afterwards.
	/// </summary>
	void MakeLetters() {
		ShuffleIndices();
		int makeWordId = 0;
		foreach (var index in mShuffledIndices) {
			int row = (int)index.x, col = (int)index.y;
			MatrixLetter letter = mMap[row, col];
			if (letter == null || letter.letter != SPACE) {
				continue;
			}
			float prob = UnityEngine.Random.value;
			if (prob < mMakeWordProbability) {
				bool madeWord = MakeWord(letter.candidateWord, letter.candidateWord, letter.candidateDirection, 0, row, col);
				if (madeWord) {
					makeWordId++;
				}
				continue;
			}
			letter.letter = letter.candidateWord[0];
		}
	}

	/// <summary>
	/// Lays word from (row, col) one cell at a time. It accepts a cell that is blank or already
	/// holds the needed letter, and returns whether the whole word fit. Letters written before a
	/// later step fails stay in place. A step keeps its direction half the time, or always after
	/// two turns; otherwise it tries turns in random order.
	/// </summary>
	bool MakeWord(string fullWord, string word, int dir, int dirChanges, int row, int col) {
		if (!(0 <= row && row < m_Rows && 0 <= col && col < m_Cols)) {
			return false;
		}
		var firstLetter = word[0];
		MatrixLetter mapLetter = mMap[row, col];
		if (mapLetter.letter != SPACE) {
			if (mapLetter.letter != firstLetter) {
				return false;
			}
		}
		mapLetter.letter = firstLetter;
		if (word.Length <= 1) {
			return true;
		}
		word = word.Substring(1);
		int deltaR = DR4[dir];
		int deltaC = DC4[dir];
		float probKeepDir = UnityEngine.Random.value;
		if (dirChanges >= 2 || probKeepDir < 0.5f) {
			return MakeWord(fullWord, word, dir, dirChanges, row + deltaR, col + deltaC);
		}
		int dirOffset = UnityEngine.Random.Range(0, DR4.Length);
		int startDir = dirOffset;
		for (int i = 0; i < DR4.Length; i++) {
			dirOffset = (startDir + i) % DR4.Length;
			// Only neighbouring indices are allowed: from 1 the word may turn to 0 or 2, but from
			// 0 only to 1 and from 3 only to 2, since |0 - 3| = 3 is rejected.
			if (Mathf.Abs(dirOffset - dir) > DR4.Length / 4 || dirOffset == dir) {
				continue;
			}
			if (MakeWord(fullWord, word, dirOffset, dirChanges + 1, row + DR4[dirOffset], col + DC4[dirOffset])) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Depth-first search over all eight neighbours that walks the trie one letter per cell and
	/// never reuses a cell on the path. It stops at the first complete word on a path, keeping
	/// results with fewer turns, then more letters. Each cell needs a letter from 'a' to 'z'. Every
	/// cell marked here is cleared before return, so mVisited is all false between searches.
	/// </summary>
	bool SearchWord(int row, int col, int dir, int dirChanges, string dirs, TrieNode node) {
		if (node == null) {
			node = mTrieTree.GetRoot();
			for (int i = 0; i < m_Rows; i++) {
				for (int j = 0; j < m_Cols; j++) {
					mVisited[i, j] = false;
				}
			}
		}
		var mapLetter = mMap[row, col];
		if (mapLetter == null) {
			return false;
		}
		char letter = mapLetter.letter;
		node = node.mChildren[letter - 'a'];
		if (node == null) {
			return false;
		}
		// The first digit is the dummy start direction 8 from Hint, and the turn count begins at
		// -1. A word laid straight right gives dirs "800" and 0 turns, so the result is "000":
		// three characters for three letters.
		dirs += (char)('0' + dir);
		if (node.mIsEnd) {
			var curCellDirs = ((char)('0' + dirChanges)) + dirs.Substring(1);
			// The starting value "9" ranks below any real result, so the first word found always
			// replaces it.
			if (curCellDirs[0] < mSearchResultCurCellDirs[0] ||
			   (curCellDirs[0] == mSearchResultCurCellDirs[0] && curCellDirs.Length > mSearchResultCurCellDirs.Length)) {
				mSearchResultCurCellDirs = curCellDirs;
			}
			return true;
		}
		
		mVisited[row, col] = true;
		float probKeepDir = UnityEngine.Random.value;
		// Half the time the scan starts with the current direction, so going straight is tried
		// first; otherwise it starts from a random direction.
		int startDir = probKeepDir < 0.5f ? dir : UnityEngine.Random.Range(0, DR8.Length);
		int dirOffset = startDir;
		for (int i = 0; i < DR8.Length; i++) {
			dirOffset = (startDir + i) % DR8.Length;
			int nextR = row + DR8[dirOffset];
			int nextC = col + DC8[dirOffset];
			if (nextR < 0 || nextR >= m_Rows || nextC < 0 || nextC >= m_Cols) {
				continue;
			}
			if (mVisited[nextR, nextC]) {
				continue;
			}
			int nextChangeDir = dirOffset == dir ? dirChanges : dirChanges + 1;
			SearchWord(nextR, nextC, dirOffset, nextChangeDir, dirs, node);
		}
		mVisited[row, col] = false;
		return false;
	}

	public bool CanHint() {
		return mGameState == GameState.Normal;
	}

	public void SetHintVisible(bool visible) {
		mArrowsContainer.gameObject.SetActive(visible);
	}

	/// <summary>
	/// Tries the small trie first and only then the large one. If a word is found and shuffling is
	/// false, arrows are drawn along it; if none is found and shuffling is false, the board is
	/// shuffled. With shuffling set, this only tests the board.
	/// </summary>
	public bool Hint(bool shuffling) {
		bool ret = Hint(shuffling, mTrieTree.GetRoot()) || Hint(shuffling, mLargeTrieTree.GetRoot());
		if (ret) {
			if (!shuffling) {
				RetraceWord();
			}
		}
		else if (!shuffling) {
			ShuffleLetters();
		}
		return ret;
	}

	/// <summary>
	/// Searches from every visible cell in random order. For each word length it keeps the start
	/// whose path has the fewest turns, and an equal turn count replaces the kept start with 50%
	/// chance.
	/// </summary>
	bool Hint(bool shuffling, TrieNode root) {
		HideArrows();
		ShuffleIndices();
		for (int i = 0; i < mSearchResultRows.Length; i++) {
			mSearchResultRows[i] = -1;
			mSearchResultDirs[i] = string.Empty;
		}
		bool canSearch = false;
		foreach (var index in mShuffledIndices) {
			int i = (int)index.x, j = (int)index.y;
			mSearchResultCurCellDirs = "9";
			SearchWord(i, j, DR8.Length, -1, string.Empty, root);
			string lastCurCellDirs = mSearchResultCurCellDirs;
			// The result length equals the letter count; the "9" start value, meaning nothing was
			// found, has length 1 and is skipped.
			if (lastCurCellDirs.Length < MIN_WORD_LENGTH) {
				continue;
			}
			var old = mSearchResultDirs[lastCurCellDirs.Length];
			if (string.IsNullOrEmpty(old) || lastCurCellDirs[0] < old[0]) {
				mSearchResultRows[lastCurCellDirs.Length] = i;
				mSearchResultCols[lastCurCellDirs.Length] = j;
				mSearchResultDirs[lastCurCellDirs.Length] = lastCurCellDirs;
				canSearch = true;
			} else if (lastCurCellDirs[0] == old[0] && UnityEngine.Random.value < 0.5f) {
				mSearchResultRows[lastCurCellDirs.Length] = i;
				mSearchResultCols[lastCurCellDirs.Length] = j;
				mSearchResultDirs[lastCurCellDirs.Length] = lastCurCellDirs;
				canSearch = true;
			}
		}

		return canSearch;
	}

	/// <summary>
	/// Picks one stored hint and draws arrows along it. Each found length from 3 to 8 replaces the
	/// choice with 50% chance, or always while the current choice is empty: with results for 4 and
	/// 6, 4 is taken and then 6 with 50%. This needs at least one stored result.
	/// </summary>
	void RetraceWord() {
		int length = MIN_WORD_LENGTH;
		for (int i = MIN_WORD_LENGTH; i <= MAX_WORD_LENGTH; i++) {
			if (mSearchResultRows[i] >= 0) {
				if (UnityEngine.Random.value < 0.5f || (mSearchResultRows[length] < 0)) {
					length = i;
				}

			}
		}

		int curRow = mSearchResultRows[length], curCol = mSearchResultCols[length];
		string dirs = mSearchResultDirs[length];
		string word = string.Empty;
		int startRow = curRow, startCol = curCol;
		MatrixLetter letter = mMap[curRow, curCol];
		word += letter.letter;
		for (int j = 1; j < dirs.Length; j++) {
			int dirOffset = dirs[j] - '0';
			curRow += DR8[dirOffset]; curCol += DC8[dirOffset];
			// Places the arrow half a letter from the current cell toward the next, rotated 45
			// degrees per direction index to match DR8 and DC8.
			float marginX = m_LetterWidth / 2 * DC8[dirOffset];
			float marginY = m_LetterHeight / 2 * DR8[dirOffset];
			float angle = 45 * dirOffset;
			// The first child is used and then moved to the end, so each step takes a different
			// arrow until the container's arrows run out.
			var curArrow = mArrowsContainer.GetChild(0);
			curArrow.localPosition = letter.transform.localPosition + new Vector3(marginX, marginY);
			curArrow.localEulerAngles = new Vector3(0, 0, angle);
			curArrow.SetAsLastSibling();
			curArrow.gameObject.SetActive(true);
			letter = mMap[curRow, curCol];
			word += letter.letter;
		}
	}

	void HideArrows() {
		for (int i = 0; i < mArrowsContainer.childCount; i++) {
			mArrowsContainer.GetChild(i).gameObject.SetActive(false);
		}
	}

	public bool CanShuffle() {
		return mGameState == GameState.Normal;
	}

	/// <summary>
	/// Tries to rearrange the visible letters so a word exists, with the Shuffling state blocking
	/// drags and hints meanwhile. Up to three permutations of the saved layout are checked with
	/// Hint(true). On success, letters slide to their new cells over 0.5 s. Otherwise the last
	/// permutation stays and the game ends with the no-hint callback.
	/// </summary>
	public void ShuffleLetters() {
		if (mGameState != GameState.Normal) {
			return;
		}
		mGameState = GameState.Shuffling;
		if (mOldMap == null) {
			mOldMap = new MatrixLetter[m_Rows, m_Cols];
		}
		for (int i = 0; i < m_Rows; i++) {
			for (int j = 0; j < m_Cols; j++) {
				mOldMap[i, j] = mMap[i, j];
			}
		}
		for (int k = 0; k < 3; k++) {
			ShuffleIndices();
			for (int m = 0; m < mShuffledIndices.Length; m++) {
				int i = (int)mShuffledIndices[m].x, j = (int)mShuffledIndices[m].y;
				// mOldMap keeps the old layout so the shuffle reads a stable copy while mMap is
				// rewritten.
				mMap[m / m_Cols, m % m_Cols] = mOldMap[i, j];
			}
			bool ret = Hint(true);
			if (ret) {
				float duration = 0.5f;
				for (int i = 0; i < m_Rows; i++) {
					for (int j = 0; j < m_Cols; j++) {
						MatrixLetter letter = mMap[i, j];
						Vector2 startPos = letter.position;
						ResetLetter(letter, i, j);
						Vector2 endPos = letter.position;
						TranslateAnimation anim = new TranslateAnimation(startPos.x, startPos.y, endPos.x, endPos.y);
						anim.duration = duration;
						anim.Start(letter.gameObject);
						if (i == m_Rows - 1 && j == m_Cols - 1) {
							// All letters start their animation together with the same duration,
							// and the top-right cell's end listener draws the hint and restores
							// Normal.
							anim.endListener = (UIAnimation endedAnim) => {
								RetraceWord();
								mGameState = GameState.Normal;
							};
						}
					}
				}
				return;
			}
		}
		mGameState = GameState.GameOver;
		if (onLetterMatrixNoHint != null) {
			onLetterMatrixNoHint();
		}
	}

	public RectTransform GetCell(int row, int col) {
		return mMap[row, col].transform as RectTransform;
	}

	public RectTransform GetLettersRect() {
		return mLettersRect;
	}

	/// <summary>
	/// Marks a cell that IsHitLetter accepts while guideShowing is set.
	/// </summary>
	public void SetCellTouchable(int row, int col) {
		mMap[row, col].touchableInGuide = true;
	}
}
