/*
 * Builds and runs the crossword grid. SetPuzzle reads a level JSON node whose map field is a
 * '|'-separated list of equal-width rows, with '#' marking blanks. It creates one LetterCell per
 * letter, scans every letter for horizontal and vertical words of two or more letters, and then
 * calls Layout to size and centre the cells in the panel's RectTransform. SelectWord, Hint and
 * ResumeHint change cell states and keep mLetterCount in step, and that tally decides completion.
 * Results go back to m_CrosswordMain, and selected words and hinted positions are appended to
 * GameData strings.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 游戏布局面板，绘制出横竖的字母和彼此间的连接。
/// </summary>
[ExecuteInEditMode]
public class CrosswordPanel : MonoBehaviour
{
    public GameObject m_LetterCellPrefab;

    public Sprite m_LetterBg1;
    public Sprite m_LetterBg2;
    public Sprite m_LetterBgSpecial;

    public const char SPACE = '#';

    /// <summary>
    /// Row and column steps per direction index: 0 is right (column +1), 1 is up, 2 is left and 3
    /// is down (row +1). The word scan uses only 0 and 3.
    /// </summary>
    public static readonly int[] DR = new int[] { 0, -1, 0, 1 };
    public static readonly int[] DC = new int[] { 1, 0, -1, 0 };
    public static readonly char[] WORD_SPLITOR = new char[] { '|' };

    // 按字谜行数索引的格子尺寸和格子间距
    private static readonly float[] CELL_SIZE = new float[] { 0, 1, 2, 198, 180, 156, 132, 114, 102, 90, 81, 72, 72, 72, 72, 15 };
    /// <summary>
    /// Indexed by row count like CELL_SIZE, so both tables cover puzzles of at most 15 rows. For
    /// example, 5 rows gives 156-unit cells with 12-unit gaps before scaling.
    /// </summary>
    private static readonly float[] GAP_SIZE = new float[] { 0, 1, 2, 12, 12, 12, 6, 6, 5, 5, 4, 4, 4, 4, 4, 15 };
    private const float PADDING_FACTOR = 0;
    private const float GAP_FACTOR = 0.05f;

    public const string WORD_CONNECTOR = "|";       // 多个词之间的链接符
    public CrosswordMain m_CrosswordMain;

    private bool mEditorMode;                       // 编辑模式
    private bool mStarted;

    public string letters { get; set; }             // 字母池
    public int score { get; set; }                  // 游戏得分
    /// <summary>
    /// Indexed by the integer value of LetterState. Every state change after SetPuzzle decrements
    /// the old slot and increments the new one, so the Visible slot equals mLetterTotalCount
    /// exactly when all letters are shown.
    /// </summary>
    private int[] mLetterCount = new int[3];        // 各种字母状态（不可见、提示的、已填字母）的全局数量统计，用于快速检查是否全部字母都已填
    private int mLetterTotalCount = 0;              // 字母块的总数
    private int mRows;                              // 字谜总行数
    private int mCols;                              // 字谜总列数
    private float mCellSize;                        // 字母块尺寸（字母块边长）
    private float mCellsLeft;                       // 字母块区域的左边界X坐标
    private float mCellsTop;                        // 字母块区域的上边界Y坐标
    private float mCellsGap;                        // 相邻字母块的空隙尺寸
    private string mSpecialWord;                    // 特殊词
    private string[] mExtraWords;                   // 额外词汇

    private List<LetterCell> mCells;                // 字谜中的所有字母块
    private LetterCell[,] mCellMap;                 // 按坐标排布的字母块，可通过map[row,col]访问单个字母块
    private List<WordItem> mWords;                  // 字谜包含的词汇
    private Dictionary<string, WordItem> mWordMap;  // 按词的排布方式存储的词，可通过map[word]快速访问
    private int maxLetterWordCount;                 // 含有最多字母的词汇含有的字母数量
    /// <summary>
    /// Uses 0 to mean "not set yet", so the first word registered always sets it.
    /// </summary>
    private int minLetterWordCount;                 // 含有最少字母的词汇含有的字母数量
    /// <summary>
    /// Cleared at the end of every SelectWord call that gets past the length and bonus-word checks,
    /// wrong guesses included, so the first-word reward applies only to the first such attempt.
    /// </summary>
    private bool firstSelectWord = true;
    private int correctWordSuccessive = 0;          // 玩家连续成功拼对的词的数量
    /// <summary>
    /// Set by SelectWord when the player enters the special word, and read and cleared by the
    /// TryToShowMotivateWord call that follows in the same selection.
    /// </summary>
    private bool isSpecialWord = false;             // 刚拼词的是否是特殊词

    /// <summary>
    /// One word of the grid: its text, a direction index into DR/DC, its start cell and its length.
    /// mSelected turns true once SelectWord has revealed the word.
    /// </summary>
    private class WordItem
    {
        public string mWord;
        public int mDirection;
        public int mRow;
        public int mCol;
        public int mLength;
        public bool mSelected;
    }

    private void Awake()
    {
    }

    private void Start()
    {
    }

    /// <summary>
    /// 清空之前生成的字母块和词汇数据。
    /// </summary>
    private void Reset()
    {
        // Removes the children tagged DynamicAttach and resets the word tables, score and reward
        // state, so a new puzzle starts from nothing.
        SceneUtil.DestroyChildrenByTag(gameObject, "DynamicAttach");
        mCells = new List<LetterCell>();
        mCellMap = null;
        mExtraWords = null;
        mSpecialWord = null;
        mWords = new List<WordItem>();
        mWordMap = new Dictionary<string, WordItem>();
        score = 0;
        maxLetterWordCount = 0;
        minLetterWordCount = 0;
        correctWordSuccessive = 0;
        firstSelectWord = true;
        isSpecialWord = false;
    }

    private void Layout()
    {
        // Fits the grid into the panel rectangle. Base cell and gap sizes come from the row-count
        // tables, and both are then scaled down uniformly, never up, until the grid fits in both
        // width and height.
        RectTransform rt = GetComponent<RectTransform>();
        float areaWidth = rt.rect.width;
        float areaHeight = rt.rect.height;
        if (mRows > 0 && mCols > 0)
        {

            // 排布所有的字母块。 X 朝右(+)为+，Y 朝上(+)为 +。
            float cellSize = CELL_SIZE[mRows];                        // 单个小格的边长尺寸
            float cellGap = GAP_SIZE[mRows];                          // 格子间距（直接留有空地，不在这个间距里摆放任何东西）
            float layoutWidth = cellSize * mCols + cellGap * (mCols - 1);
            float layoutHeight = cellSize * mRows + cellGap * (mRows - 1);
            float maxScaleX = areaWidth / layoutWidth;
            float maxScaleY = areaHeight / layoutHeight;
            // Example: 5 rows by 5 columns needs 156*5 + 12*4 = 828 units each way. In a 700 by
            // 900 area the scale is min(1, 700/828, 900/828), about 0.845, so cells become about
            // 132 units.
            float scale = Mathf.Min(1, Mathf.Min(maxScaleX, maxScaleY));
            cellSize *= scale;
            cellGap *= scale;

            // 计算左边界X坐标和上边界Y坐标
            float left = -(cellSize * mCols + cellGap * (mCols - 1)) * 0.5f;
            // Left and top lie half the scaled grid size either side of the panel origin, which
            // centres the grid. With 828 units scaled to about 700, left is about -350.
            float top = (cellSize * mRows + cellGap * (mRows - 1)) * 0.5f;
            mCellSize = cellSize;
            mCellsLeft = left;
            mCellsTop = top;
            mCellsGap = cellGap;

            // Cells are placed from their stored row and column, so this can run again through
            // reLayout whenever the panel rectangle changes.
            for (int i = 0; i < mCells.Count; ++i)
            {
                LetterCell cell = mCells[i];
                SetCellPosition(cell, cell.row, cell.col);
            }
        }
    }

    public void reLayout()
    {
        Layout();
    }

    public void SetCellPosition(LetterCell cell, int row, int col)
    {
        // Each column step adds one cell plus one gap, and Y decreases as the row grows. Example:
        // with left -260, cell 100 and gap 10, column 0 is centred at x = -210 and column 1 at x =
        // -100.
        float x = mCellsLeft + mCellSize * (col + 0.5f) + mCellsGap * col;
        float y = mCellsTop - mCellSize * (row + 0.5f) - mCellsGap * row;
        cell.SetPositionAndSize(x, y, mCellSize, mCellSize);
    }

    public void SetPuzzle(JSONNode json, bool editorMode, Sprite[] letterImages, bool showSpecialWordCoin)
    {
        // Reset must run first: the cell and word tables are rebuilt from scratch, and FindWord
        // throws when a word is already in mWordMap.
        Reset();

        mEditorMode = editorMode;
        letters = LevelManager.RearrangeLetters((string)json["letters"]);
        mSpecialWord = (string)json["special"];
        string bonusWords = (string)json["bonus"];
        if (bonusWords != null && bonusWords.Length > 0) {
            // Bonus words are '|'-separated. Without a bonus field mExtraWords stays null and
            // SelectWord skips the bonus check.
            mExtraWords = bonusWords.Split(WORD_SPLITOR);
        }
        String map = (string)json["map"];

        /* 获取哪些字符串不是被'#'隔挡的 */
        string[] mapLine = map.Split(WORD_SPLITOR);
        mRows = mapLine.Length;
        if (mRows <= 0)
        {
            return;
        }

        // The column count comes from the first row only, so every row of the map is expected to
        // have the same length.
        mCols = mapLine[0].Length;
        mCellMap = new LetterCell[mRows, mCols];

        // 排布所有的字母块。 X 朝右(+)为+，Y 朝上(+)为 +。
        mLetterCount[0] = mLetterCount[1] = mLetterCount[2] = mLetterTotalCount = 0;
        Transform areaTransform = transform;
        for (int row = 0; row < mRows; ++row)
        {
            for (int col = 0; col < mCols; ++col)
            {
                char chr = mapLine[row][col];
                if (chr != SPACE)
                {
                    GameObject cellObject = Instantiate(m_LetterCellPrefab, areaTransform);

                    // 设置填字块的精灵图片、外观形式
                    LetterCell cell = cellObject.GetComponent<LetterCell>();
                    cell.mLetterImages = letterImages;
                    cell.mBgImage1 = m_LetterBg1;
                    cell.mBgImage2 = m_LetterBg2;
                    cell.mBgImageSpecial = m_LetterBgSpecial;
                    mCells.Add(cell);
                    mCellMap[row, col] = cell;
                    cell.letter = chr;
                    // In editor mode every letter starts visible, and in play mode hidden. The
                    // matching counter slot is incremented so the tally starts consistent with the
                    // cells.
                    cell.letterState = editorMode ? LetterState.Visible : LetterState.Invisible;
                    mLetterCount[(int)cell.letterState]++;
                    mLetterTotalCount++;

                    // 设置填字块摆放位置
                    cell.row = row;
                    cell.col = col;

                    // Each letter is tried as the start of a horizontal word (direction 0) and a
                    // vertical word (direction 3). FindWord ignores it when it is not the first
                    // letter of a run.
                    FindWord(mapLine, row, col, 0);
                    FindWord(mapLine, row, col, 3);
                }
                else if (editorMode)
                {
                    // Blanks get a placeholder only in editor mode. It is added to mCells so it is
                    // laid out, but not to mCellMap or the counters. The space letter is ignored
                    // by the LetterCell setter, which accepts only a to z.
                    GameObject cellObject = Instantiate(m_LetterCellPrefab, areaTransform);
                    LetterCell cell = cellObject.GetComponent<LetterCell>();
                    mCells.Add(cell);
                    cell.letter = ' ';
                    cell.row = row;
                    cell.col = col;
                }
            }
        }

        // Coins go on the special word's cells only after the scan, because GetWordCells needs the
        // word already in mWordMap.
        if (showSpecialWordCoin && mSpecialWord != null) {
            List<LetterCell> cells = new List<LetterCell>();
            if (GetWordCells(mSpecialWord, cells)) {
                foreach (LetterCell cell in cells) {
                    cell.coin = true;
                }
            }
        }

        // Layout runs last, once every cell has its row and column.
        Layout();
    }

    /// <summary>
    /// Returns the run of letters starting at (row, col) in direction dir, or an empty string when
    /// the cell before it in that direction is a letter. Example: in the row "ca#t", column 0 gives
    /// "ca", column 1 gives empty and column 3 gives "t". The walk stops only at '#' or at
    /// rows/cols, so it expects a forward direction (0 or 3).
    /// </summary>
    private static string FindWord(string[] map, int rows, int cols, int row, int col, int dir)
    {
       /* If this is not the start of a word, skip.
        * 这个条件的意思是：如果当前字母格的前一个字母不是有效字母，那么当前的字母才是一个词的开头字母 */
        int prev_r = row - DR[dir], prev_c = col - DC[dir];
        // In the first row or column there is no previous cell, so the cell counts as a word
        // start.
        if (prev_r >= 0 && prev_c >= 0 && map[prev_r][prev_c] != SPACE) {
            return string.Empty;
        }

        /* Advance until we hit another '#'. */
        string word = string.Empty;
        int r = row, c = col;
        while (r < rows && c < cols) {
            char ch = map[r][c];
            if (ch == SPACE) {
                break;
            }
            word += ch;
            r += DR[dir];
            c += DC[dir];
        }
        return word;
    }

    /// <summary>
    /// Registers a run of two or more letters: adds it to mWords and mWordMap, adds
    /// CrosswordMain.SCORE[length] to score, and widens the min/max word lengths. Words are keyed
    /// by their text, so the same word appearing twice in the map throws.
    /// </summary>
    private void FindWord(string[] map, int row, int col, int dir)
    {
        string word = FindWord(map, mRows, mCols, row, col, dir);

        /* Single letters are not words. */
        if (word.Length > 1)  {
            WordItem item = null;
            mWordMap.TryGetValue(word, out item);
            if (item != null)
            {
                throw new Exception("Duplicate word: " + word);
            }
            else
            {
                item = new WordItem();
                item.mWord = word;
                item.mDirection = dir;
                item.mRow = row;
                item.mCol = col;
                item.mLength = word.Length;
                mWords.Add(item);
                mWordMap.Add(word, item);
                score += CrosswordMain.SCORE[word.Length];
                if (item.mLength > maxLetterWordCount)
                {
                    maxLetterWordCount = item.mLength;
                }
                if (item.mLength < minLetterWordCount || minLetterWordCount == 0)
                {
                    minLetterWordCount = item.mLength;
                }
            }
        }
    }

    public String GetSpecialWord()
    {
        return mSpecialWord;
    }

    /// <summary>
    /// 选择一个词，该词将被显示到布局图中。
    /// </summary>
    public void SelectWord(string word, bool isUserInput)
    {
        /* 选择的词长度必须大于 1 */
        if (word.Length <= 1)
        {
            // A one-letter word is rejected without touching the streak or firstSelectWord.
            m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_WRONG);
            return;
        }

        // A bonus word counts as right and is reported through OnExtraWord. It reveals no cells
        // and leaves the streak and firstSelectWord unchanged.
        if (mExtraWords != null) {
            for (int i = 0; i < mExtraWords.Length; ++i) {
                if (word == mExtraWords[i]) {
                    m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_RIGHT);
                    m_CrosswordMain.OnExtraWord(word);
                    return;
                }
            }
        }

        /* 检查该词是不是在该关卡中存在 */
        WordItem itemFound = null;
        mWordMap.TryGetValue(word, out itemFound);
        if (itemFound == null)
        {
            // A word not in the grid breaks the run of correct words that the five-in-a-row reward
            // counts.
            correctWordSuccessive = 0;
            m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_WRONG);
        }
        else if (itemFound.mSelected)
        {
            /* 检查该词如果已经填写过，就显示标记一下 */
            int row = itemFound.mRow, col = itemFound.mCol;
            // Repeating an already revealed word only plays the exist animation on its cells;
            // counts and rewards are untouched.
            for (int j = 0; j < itemFound.mLength; j++)
            {
                LetterCell cell = mCellMap[row, col];
                cell.ShowExist();
                row += DR[itemFound.mDirection];
                col += DC[itemFound.mDirection];
            }

            m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_EXIST);
        }
        else
        {
            /* 显示该词 */
            itemFound.mSelected = true;
            int row = itemFound.mRow, col = itemFound.mCol;
            /* 最多显示 50 个字母，足够了 */
            Vector3[] letterPosition = new Vector3[50];
            bool[] letterPositionCoin = new bool[50];
            // Walks the word cell by cell, recording world positions and coin flags for the
            // special-word effect. Each cell not yet visible moves its count into the Visible
            // slot: a hinted cell from Hint, a hidden one from Invisible. Only the first mLength
            // entries of the 50-entry arrays are filled.
            for (int j = 0; j < itemFound.mLength; j++)
            {
                LetterCell cell = mCellMap[row, col];
                letterPosition[j] = cell.transform.position;
                letterPositionCoin[j] = cell.coin;
                if (cell.letterState != LetterState.Visible) {
                    mLetterCount[(int)cell.letterState]--;
                    mLetterCount[(int)LetterState.Visible]++;
                }
                cell.letterState = LetterState.Visible;

                row += DR[itemFound.mDirection];
                col += DC[itemFound.mDirection];
            }

            m_CrosswordMain.OnSelectWordResult(LetterKey.SELECT_RESULT_RIGHT);

            if (word == mSpecialWord) {
                // For the special word, completion is passed to OnSpecialWord as a flag instead of
                // triggering OnPuzzleCompleted below. isSpecialWord is set only for player input,
                // so GolderFinger never earns the special reward.
                m_CrosswordMain.OnSpecialWord(word, letterPosition, letterPositionCoin, mLetterCount[(int)LetterState.Visible] == mLetterTotalCount);
                isSpecialWord = isUserInput;
            }

            // 记住这个已经选择过的词 last_level_selected_words （打点处理）
            GameData gameData = GameData.GetInstance();
            // Selected words accumulate in GameData as one '|'-joined string, which starts fresh
            // only when the stored value is empty.
            string levelSelectedWords = gameData.GetString("last_level_selected_words");
            if (levelSelectedWords == string.Empty) {
                levelSelectedWords = word;
            } else {
                levelSelectedWords += "|" + word;
            }
            gameData.SetString("last_level_selected_words", levelSelectedWords);

            // Rewards are considered only for words the player entered.
            if (isUserInput) {
                TryToShowMotivateWord(itemFound);
            }

            /* 当正确填入所有的字母时，小游戏完成 */
            if (mLetterCount[(int)LetterState.Visible] == mLetterTotalCount && word != mSpecialWord) {
                OnPuzzleCompleted();
            }
        }

        firstSelectWord = false;
    }

    private void OnPuzzleCompleted()
    {
        m_CrosswordMain.OnPuzzleCompleted();
    }

    /// <summary>
    /// Picks at most one reward, in this priority order: the fifth correct word in a row; the first
    /// attempt, when the word is longer than the shortest; the special word; a longest word, when
    /// word lengths differ; the word that completes the grid. It passes -1 when none applies.
    /// </summary>
    private void TryToShowMotivateWord(WordItem wordItem)
    {
        int motivateWordType = -1;

        // Example: after four correct words, the fifth raises the counter to 5, picks the
        // five-word reward and resets the counter to 0, so the next such reward needs five more
        // words.
        if (++correctWordSuccessive == 5)
        {
            // 连续5个成功拼对的鼓励词：
            motivateWordType = CrosswordMain.REWARD_WORD_TYPE_FINISH_FIVE_WORD;
            correctWordSuccessive = 0;
        }
        else if (firstSelectWord && wordItem.mLength > minLetterWordCount)
        {
            // 第一个成功的拼词：
            motivateWordType = CrosswordMain.REWARD_WORD_TYPE_FIRST_WORD;
        }
        else if (isSpecialWord) {
            // 特殊词鼓励词：
            motivateWordType = CrosswordMain.REWARD_WORD_TYPE_SPECIAL_WORD;
            isSpecialWord = false;
        }
        else if (wordItem.mLength == maxLetterWordCount && maxLetterWordCount > minLetterWordCount)
        {
            // 成功拼对最长词的鼓励词: 
            // 由于有特殊词，所以这里重复率会特别高。
            motivateWordType = CrosswordMain.REWARD_WORD_TYPE_LETTER_MAX;
        }
        else if (mLetterCount[(int)LetterState.Visible] == mLetterTotalCount)
        {
            // 拼词关卡完成鼓励词：
            motivateWordType = CrosswordMain.REWARD_WORD_TYPE_LAST_WORD;
        }

        m_CrosswordMain.ShowMotivateWord(motivateWordType);

        // Cleared whatever was chosen, so a special word outranked by a higher reward does not
        // carry over to the next word.
        isSpecialWord = false;
    }

    /// <summary>
    /// 进行提示，将随机的显示一个词的第一个字母
    /// </summary>
    /// <param name="videoHint">是否是通过视频来提示的</param>
    /// <returns>提示失败，则返回 false</returns>
    public bool Hint(bool videoHint = false)
    {
        // When nothing is hidden, this reports success without charging.
        if (mLetterCount[(int)LetterState.Invisible] <= 0)
        {
            /* 字母已经全部显示了 */
            return true;
        }

        // Hints from a video are free. Otherwise the hint cost from PropUtil is passed negated to
        // AddCoin, and a false result aborts the hint.
        if (!videoHint && !m_CrosswordMain.AddCoin(-PropUtil.getInstance().m_HintCost, true))
        {
            return false;
        }

        GameMain.PlaySound("hint_success");

        int wordIndexOffset = UnityEngine.Random.Range(0, mWords.Count);
        bool hintSuccess = false;
        // The search starts at a random word and wraps around. Pass 0 takes only the other words
        // and pass 1 only the special word, so the special word is hinted only when no other
        // unrevealed word has a hidden letter. Within a pass, j is the letter position, so the
        // first letter of every unrevealed word is tried before any second letter.
        for (int i = 0; i < 2; ++i)
        {
            /* 先尝试提示普通词的字母，再尝试提示特殊词的字母 */
            for (int j = 0; j < maxLetterWordCount && !hintSuccess; ++j)
            {
                /* 每个词尝试它的每个字母，否则当前词已经全部展示了，尝试下一个词 */
                for (int k = 0; k < mWords.Count && !hintSuccess; ++k)
                {
                    /* 随机挑选一个词 */
                    int wordIndex = (k + wordIndexOffset) % mWords.Count;
                    WordItem item = mWords[wordIndex];
                    if (item.mSelected)
                    {
                        /* 如果这个词已经显示了，则不在提示 */
                        continue;
                    }
                    // && binds tighter than ||, so this skips the special word in pass 0 and every
                    // other word in pass 1.
                    if (i == 0 && item.mWord == mSpecialWord || i == 1 && item.mWord != mSpecialWord)
                    {
                        /* 第一遍只提示非特殊词的字母，第二遍只提示特殊词的字母 */
                        continue;
                    }
                    if (j >= item.mLength)
                    {
                        continue;
                    }

                    /* 提示为随机的显示某个字母 */
                    int row = item.mRow + DR[item.mDirection] * j;
                    int col = item.mCol + DC[item.mDirection] * j;
                    LetterCell cell = mCellMap[row, col];
                    // A hinted or revealed cell, including one shared with a crossing word, is
                    // skipped and the search moves on.
                    if (cell.letterState != LetterState.Invisible)
                    {
                        continue;
                    }

                    // 该字母块上有金币时播放金币动画
                    if (cell.coin) {
                        m_CrosswordMain.PlayAwingCoinAnim(cell.transform.position);
                    }
                    // Setting Hint also clears the coin on the cell, after the coin animation has
                    // started from its position.
                    cell.letterState = LetterState.Hint;
                    mLetterCount[(int)LetterState.Invisible]--;
                    mLetterCount[(int)LetterState.Hint]++;

                    // 记住这个已经被提示的字母 last_level_hint_position （打点处理）
                    GameData gameData = GameData.GetInstance();
                    string levelHintPosition = gameData.GetString("last_level_hint_position");
                    // Each hint appends " row col" to the stored string; for example, row 2,
                    // column 3 adds " 2 3".
                    levelHintPosition += " " + row + " " + col;
                    gameData.SetString("last_level_hint_position", levelHintPosition);

                    hintSuccess = true;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 恢复提示。恢复又一次提示过的字母。
    /// </summary>
    /// <param name="row">被提示的行</param>
    /// <param name="col">被提示的列</param>
    public void ResumeHint(int row, int col)
    {
        // Reapplies a stored hint at no cost. A cell already hinted or visible is left alone, so
        // its count is never moved twice.
        LetterCell cell = mCellMap[row, col];
        if (cell.letterState == LetterState.Invisible)
        {
            cell.letterState = LetterState.Hint;
            mLetterCount[(int)LetterState.Invisible]--;
            mLetterCount[(int)LetterState.Hint]++;
        }
    }

    /// <summary>
    /// Fills outCells with the word's cells in reading order and returns true. Returns false
    /// without touching outCells when the word is null or unknown, or when no puzzle has been set.
    /// </summary>
    public bool GetWordCells(string word, List<LetterCell> outCells)
    {
        if (mWords == null || word == null)
        {
            return false;
        }
        WordItem itemFound = null;
        mWordMap.TryGetValue(word, out itemFound);
        if (itemFound == null)
        {
            return false;
        }
        else
        {
            outCells.Clear();
            int row = itemFound.mRow, col = itemFound.mCol;
            for (int j = 0; j < word.Length; j++)
            {
                outCells.Add(mCellMap[row, col]);

                row += DR[itemFound.mDirection];
                col += DC[itemFound.mDirection];
            }
            return true;
        }
    }

    /// <summary>
    /// Reveals every word as game input rather than player input, so no rewards are shown. The
    /// completion check inside SelectWord still fires on the last word unless that word is the
    /// special one.
    /// </summary>
    public void GolderFinger()
    {
        for (int i = 0; i < mWords.Count; ++i) {
            SelectWord(mWords[i].mWord, false);
        }
    }

    /// <summary>
    /// 从关卡 JSON 的布局图中找出所有的词。
    /// </summary>
    /// <param name="jsonString">关卡 JSON 字符串</param>
    /// <returns>布局图中的所有词</returns>
    public static List<string> FindWordsInMap(string jsonString)
    {
        // Runs the same scan as SetPuzzle on raw JSON text and lists every horizontal and vertical
        // run of two or more letters, in row-major order of their first cell. It creates no cells
        // and does no duplicate check.
        List<string> outWords = new List<string>();
        JSONNode json = JSON.Parse(jsonString);

        /* 获取哪些字符串不是被'#'隔挡的 */
        String map = (string)json["map"];
        string[] mapLine = map.Split(WORD_SPLITOR);
        int rows = mapLine.Length;
        if (rows <= 0)
        {
            return outWords;
        }

        int cols = mapLine[0].Length;
        for (int row = 0; row < rows; ++row)
        {
            for (int col = 0; col < cols; ++col)
            {
                char chr = mapLine[row][col];
                if (chr != SPACE)
                {
                    string horizontalWord = FindWord(mapLine, rows, cols, row, col, 0);
                    string verticalWord = FindWord(mapLine, rows, cols, row, col, 3);
                    if (horizontalWord.Length > 1)
                    {
                        outWords.Add(horizontalWord);
                    }
                    if (verticalWord.Length > 1)
                    {
                        outWords.Add(verticalWord);
                    }
                }
            }
        }
        return outWords;
    }
}
