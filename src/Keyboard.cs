/*
 * Circular letter keyboard. SetLetters builds one key per letter plus a matching hidden letter in
 * the current-word strip, and Layout spaces the keys evenly on a circle. Drag events hit-test keys
 * in local coordinates to build an ordered list of active keys, with a step back allowed, and
 * redraw a Catmull-Rom guide path through them that ends at the finger. OnEndDrag sends the word
 * to CrosswordMain, and the result comes back through OnSelectWordResult, which plays a sound and
 * hides the strip after one second. Shuffle animates the keys to new places in Update, and drags
 * are ignored while it runs.
 */
using System;
using System.Collections.Generic;
using VG;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// 创建键盘.keyboard类是挂在键盘UI上的组件。
/// 主要功能：布局所有按键，并赋予正确的字母，监听用户的拖动操作，并上报CrosswordMain游戏逻辑处理模块。
/// </summary>
[ExecuteInEditMode]
public class Keyboard : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    /// <summary>
    /// The shuffle position arrays hold this many entries, so a letter pool is expected to have at
    /// most eight letters.
    /// </summary>
    public const int MAX_KEY_COUNTS = 8;

    public GameObject m_CurrentWord;
    public GameObject m_LetterKeyPrefab;
    public GameObject m_CurrentWordLetterPrefab;
    public GameObject m_KeyLinePrefab;      // 绘制轨迹时的指引点
    public CrosswordMain m_CrosswordMain;

    public float m_KeySize;

    public Sprite[] m_LineSprites;  // 连线圆点精灵们（停顿指示点），拖动键盘时有。
    private Canvas mCanvas;
    private RectTransform mRectTransform;

    private Vector2 mTouchPos = new Vector2();
    private int mLetterCount;
    private string mWord;
    private List<LetterKey> mLetterKeys;
    private List<int> mActiveKeyIndices;        // 正在被拖动激活状态的键盘按键，按按下顺序保存了键盘按键的索引
    private List<LetterKey> mCurrentWordLetters;// 拖动或按下键盘时，上方临时展示的拖动组合出来的单词

    /// <summary>
    /// While keys are active, Update steps mLineSpriteIndex through m_LineSprites once per
    /// interval, about 40 frames per second.
    /// </summary>
    private const float LINE_SPRITE_FRAME_INTERVAL = 0.025f;
    private int mLineSpriteIndex;
    private float mLastLineSpriteTime;      // 最后一次消停圆点精灵的更新时间。
    private VG.Path mPath;      // 指示轨迹路径
    /// <summary>
    /// Flat x,y pairs for the guide path: the first key, each following key, then the touch point.
    /// Eight keys use 18 of the 32 floats.
    /// </summary>
    private float[] mPathPoints = new float[32];
    public float m_LineTension = -0.25f;

    /// <summary>
    /// Also serves as the shuffle-in-progress flag: non-zero while the animation runs and reset to
    /// 0 when it ends.
    /// </summary>
    private float mShuffleStartTime;
    private Vector2[] mShufflePosStart = new Vector2[MAX_KEY_COUNTS];
    private Vector2[] mShufflePosEnd = new Vector2[MAX_KEY_COUNTS];
    /// <summary>
    /// Set when a result starts the one-second hide timer, and cleared when a new drag shows the
    /// strip, so a pending hide does not blank a word being dragged.
    /// </summary>
    private bool mToHideCurrentWord = false;

    #region Editor

    void Awake()
    {
        // The root Canvas is found by path because OnDrag needs its worldCamera to convert touch
        // positions.
        mCanvas = GameObject.Find("/Canvas").GetComponent<Canvas>();
        mRectTransform = GetComponent<RectTransform>();
        mPath = SceneUtil.FindChild(gameObject, "Path").GetComponent<VG.Path>();
    }

    void Start()
    {

    }

    private void Reset()
    {
        /* 清空所有之前生成的动态物体 */
        SceneUtil.DestroyChildrenByTag(gameObject, "DynamicAttach");
        if (m_CurrentWord != null)
        {
            SceneUtil.DestroyChildrenByTag(m_CurrentWord.gameObject, "DynamicAttach");
        }
        mLetterKeys = new List<LetterKey>(MAX_KEY_COUNTS);
        mActiveKeyIndices = new List<int>(MAX_KEY_COUNTS);
        mCurrentWordLetters = new List<LetterKey>();
    }

    void Layout()
    {
        float areaWidth = mRectTransform.rect.width;                        // 键盘区的宽度和高度
        float areaHeight = mRectTransform.rect.height;
        if (mLetterCount > 0)
        {
            // Keys sit on a circle whose radius is half the shorter side of the keyboard area,
            // inset by one key radius so the keys stay inside.
            float radius = System.Math.Min(areaWidth, areaHeight) / 2;

            /* 把所有的按键摆到位 */
            for (int i = 0; i < mLetterCount; ++i)
            {

                /* 键盘按键位置 */
                LetterKey key = mLetterKeys[i];
                // Key 0 is at the top (angle pi/2) and the rest follow clockwise at equal steps.
                // With 4 letters the angles are 90, 0, -90 and -180 degrees: top, right, bottom,
                // left.
                float angle = Mathf.PI * (0.5f - 2.0f / mLetterCount * i);
                float keyScale = 1;
                // Keys shrink to 0.92 for five letters and 0.88 for six or more. Because the inset
                // uses the scaled radius, smaller keys also sit slightly further out.
                if (mLetterCount == 5)
                {
                    keyScale = 0.92f;
                }
                else if (mLetterCount >= 6)
                {
                    keyScale = 0.88f;
                }
                float keyRadius = m_KeySize / 2 * keyScale;
                float keyX = Mathf.Cos(angle) * (radius - keyRadius);
                float keyY = Mathf.Sin(angle) * (radius - keyRadius);
                key.SetPosition(keyX, keyY);
                key.SetScale(keyScale);
            }
        }
    }

    public void reLayout()
    {
        Layout();
    }

    #endregion

    public void SetLetters(string letters, Sprite[] sprites)
    {
        /* 清空所有之前生成的动态物体 */
        Reset();

        // Keys and strip letters are created in the same order, so index i in mLetterKeys and in
        // mCurrentWordLetters refers to the same letter.
        mLetterCount = (letters != null ? letters.Length : 0);

        /* 生成足够的键盘按键 */
        Transform areaTransform = transform;
        for (int i = 0; i < mLetterCount; ++i)
        {

            /* 生成一个键盘按键 */
            GameObject keyObject = Instantiate(m_LetterKeyPrefab, areaTransform);
            LetterKey key = keyObject.GetComponent<LetterKey>();
            key.mLetterImages = sprites;
            key.letter = letters[i];
            mLetterKeys.Add(key);

            /* 生成一个当前显示的词里的字母块*/
            GameObject wordLetterObject = Instantiate(m_CurrentWordLetterPrefab, m_CurrentWord.transform);
            LetterKey wordLetter = wordLetterObject.GetComponent<LetterKey>();
            wordLetter.mLetterImages = sprites;
            wordLetter.letter = letters[i];
            mCurrentWordLetters.Add(wordLetter);
            // The 'w' strip letter gets a wider fixed size of 75 by 96.
            if (letters[i] == 'w') {
                wordLetter.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(75, 96);
                wordLetter.GetComponent<LayoutElement>().preferredWidth = 75;
            }

            wordLetterObject.SetActive(false);
        }

        m_CurrentWord.SetActive(false);

        Layout();
        // Moves the path to the last sibling so the guide line draws above the keys.
        mPath.transform.SetAsLastSibling();
    }

    #region Drag

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (mShuffleStartTime > 0) {
            return;
        }

        // Each drag starts from an empty selection and handles its first touch point immediately.
        ClearActiveKeys();
        OnDrag(eventData);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (mShuffleStartTime > 0) {
            return;
        }

        /* 
         * 获取用户触摸坐标
         * 需要用 canvas.worldCamera 而不用 Camera.main，准确的说是因为 RectTransformUtility 中使用了
         * eventCamera.ScreenPointToRay(screenPos); 函数来获取射线，而 eventCamera 参数是从 canvas.worldCamera 
         * 传入进去的。
         */
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mRectTransform, eventData.position, mCanvas.worldCamera, out mTouchPos);

        /* 检查当前点中的键盘按键，拖动就是如此进行监听的 */
        int lastCount = mActiveKeyIndices.Count;
        int lastKeyIndex = lastCount >= 1 ? mActiveKeyIndices[lastCount - 1] : -1;                  // 上一下中心点的键盘按键
        int lastLastKeyIndex = lastCount >= 2 ? mActiveKeyIndices[lastCount - 2] : -1;              // 上上一个中心点的键盘按键
        bool keysChanged = false;

        // At most one key changes per event. Entering a new key appends it; entering the key two
        // back while it is active removes the last key. Example: after A then B, moving back onto
        // A drops B and leaves A. Touching any other active key does nothing.
        for (int i = 0; i < mLetterKeys.Count; ++i)
        {
            LetterKey key = mLetterKeys[i];
            bool inside = key.Inside(mTouchPos.x, mTouchPos.y);
            bool touched = key.keyboard_active;
            if (inside && !touched)
            {
                // The connecting sound is not played for the first key of a drag.
                if (mActiveKeyIndices.Count > 0)
                {
                    GameMain.PlaySound("line_by_letter");
                }
                mActiveKeyIndices.Add(i);
                key.keyboard_active = true;
                keysChanged = true;

                break;
            }
            else if (inside && touched && i == lastLastKeyIndex)
            {
                /* 
                 * 上一个中心点已经标记成选中，现在拖动回来了，那么就要回退？回退的时机之所以这么奇怪，是因为如果一回退的话，
                 * OnDrag 触发的快速，立刻有感到上上一个键盘了，就会导致往回拖时，停在后退一格的实际上。
                 */
                if(mActiveKeyIndices.Count > 0 ) {
                    GameMain.PlaySound("line_by_letter");
                }
                mActiveKeyIndices.RemoveAt(lastCount - 1);
                mLetterKeys[lastKeyIndex].keyboard_active = false;
                keysChanged = true;

                break;
            }
        }

        /* 如果检查到中心的按键别改变了，则重新格式指引图 */
        if (keysChanged && mActiveKeyIndices.Count > 0)
        {
            // Rebuilds the word in drag order and reorders the strip letters to match by sibling
            // index. Strip letters of keys no longer active are hidden and newly active ones play
            // their show animation. Still-active ones whose animator WordHideState is non-zero are
            // shown again.
            m_CurrentWord.SetActive(true);
            mToHideCurrentWord = false;     // 重置销毁单词

            string word = string.Empty;
            for (int i = 0; i < mActiveKeyIndices.Count; ++i)
            {
                int keyIndex = mActiveKeyIndices[i];
                word += mLetterKeys[keyIndex].letter;
                mCurrentWordLetters[keyIndex].transform.SetSiblingIndex(i);
            }

            for (int i = 0; i < mCurrentWordLetters.Count; ++i) {
                bool keyActive = mLetterKeys[i].keyboard_active;
                bool activeSelf = mCurrentWordLetters[i].gameObject.activeSelf;
                if (keyActive != activeSelf) {
                    mCurrentWordLetters[i].gameObject.SetActive(keyActive);
                    if (keyActive) {
                        mCurrentWordLetters[i].WordShow();
                    }
                } else if (keyActive) {
                    if (mCurrentWordLetters[i].m_Animator.GetInteger("WordHideState") != 0) {
                        mCurrentWordLetters[i].WordShow();
                    }
                }
            }

            mWord = word;
        }

        /* 格式指引图。首先指引图是绘制在拖动动作发生时的中心点上的。*/
        int j = 0;
        // With no active keys j stays 0, so the path is cleared and left empty.
        for (int i = 0; i < mActiveKeyIndices.Count; ++i)
        {
            LetterKey curKey = mLetterKeys[mActiveKeyIndices[i]];
            float nextX = mTouchPos.x, nextY = mTouchPos.y;

            if (i + 1 < mActiveKeyIndices.Count)
            {
                LetterKey key = mLetterKeys[mActiveKeyIndices[i + 1]];
                nextX = key.x;
                nextY = key.y;
            }

            if (i == 0)
            {
                mPathPoints[j++] = curKey.x;
                mPathPoints[j++] = curKey.y;
            }
            mPathPoints[j++] = nextX;
            mPathPoints[j++] = nextY;
        }
        mPath.ClearPath();
        mPath.CatmullRomCurve(mPathPoints, j, m_LineTension, true);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        // The current word is reported with isUserInput true, whatever its length; the selection
        // and path are then cleared.
        m_CrosswordMain.OnSelectWordFromKeyboard(mWord, true);
        ClearActiveKeys();
    }

    private void ClearActiveKeys()
    {
        mWord = string.Empty;
        mActiveKeyIndices.Clear();
        for (int i = 0; i < mLetterKeys.Count; ++i)
        {
            mLetterKeys[i].keyboard_active = false;
        }
        mPath.ClearPath();
    }

    public void Shuffle() {
        if (mShuffleStartTime > 0) {
            return;
        }

        // Every end position starts as the key's own position and is then permuted.
        // Random.Range(0, i) never returns i, so the permutation is a single cycle and every key
        // lands in a different slot when there are two or more keys.
        mShuffleStartTime = Time.realtimeSinceStartup;
        for (int i = 0; i < mLetterKeys.Count; ++i) {
            mShufflePosStart[i] = new Vector2(mLetterKeys[i].x, mLetterKeys[i].y);
            mShufflePosEnd[i] = new Vector2(mLetterKeys[i].x, mLetterKeys[i].y);
            mLetterKeys[i].KeyboardShuffle();
        }

        for (int i = mLetterKeys.Count - 1; i > 0; --i) {
            int j = UnityEngine.Random.Range(0, i);
            Vector2 t = mShufflePosEnd[i];
            mShufflePosEnd[i] = mShufflePosEnd[j];
            mShufflePosEnd[j] = t;
        }
    }

    #endregion


    private void Update()
    {
        /* 如果有键盘按键被选中，则还要更连线的动态 */
        if (mActiveKeyIndices != null && mActiveKeyIndices.Count > 0)
        {
            float time = Time.realtimeSinceStartup;
            // Advances the line sprite at most once per interval, wrapping at the end of
            // m_LineSprites.
            if (time - mLastLineSpriteTime > LINE_SPRITE_FRAME_INTERVAL)
            {
                mLastLineSpriteTime = time;
                mPath.sprite = m_LineSprites[mLineSpriteIndex++];
                mLineSpriteIndex %= m_LineSprites.Length;
            }
        }

        /* 打乱按键中 */
        if (mShuffleStartTime > 0) {
            float time = Time.realtimeSinceStartup;
            float duration = 0.35f;
            // Linear move over 0.35 seconds of real time. At factor 1 the keys snap to their end
            // positions and the flag clears, which lets drags and further shuffles through again.
            float factor = (time - mShuffleStartTime) / duration;
            if (factor >= 1) {
                factor = 1;
                mShuffleStartTime = 0;
            }
            for (int i = 0; i < mLetterKeys.Count; ++i) {
                float x = Mathf.Lerp(mShufflePosStart[i].x, mShufflePosEnd[i].x, factor);
                float y = Mathf.Lerp(mShufflePosStart[i].y, mShufflePosEnd[i].y, factor);
                mLetterKeys[i].SetPosition(x, y);
            }
        }
    }

    public void OnSelectWordResult(int selectResult) {
        // Reacts only while the strip is showing, that is, for a word built by a drag.
        if (m_CurrentWord == null || !m_CurrentWord.activeSelf) {
            return;
        }

        switch (selectResult) {
            case LetterKey.SELECT_RESULT_WRONG:
                GameMain.PlaySound("spell_error");
                break;
            case LetterKey.SELECT_RESULT_RIGHT:
                GameMain.PlaySound("spell_correct");
                break;
            case LetterKey.SELECT_RESULT_EXIST:
                GameMain.PlaySound("spell_word_exist");
                break;
        }

        for (int i = 0; i < mCurrentWordLetters.Count; ++i) {
            if (mCurrentWordLetters[i].gameObject.activeSelf) {
                mCurrentWordLetters[i].WordHide(selectResult);
            }
        }

        // Restarts the one-second timer, so several results within a second hide the strip only
        // once, one second after the last.
        mToHideCurrentWord = true;      // 将要销毁单词
        CancelInvoke("HideCurrentWord");
        Invoke("HideCurrentWord", 1);
    }

    private void HideCurrentWord() {
        // Skipped when a new drag has shown the strip again since the timer started.
        if (!mToHideCurrentWord) {
            return;
        }
        mToHideCurrentWord = false;
        for (int i = 0; i < mCurrentWordLetters.Count; ++i) {
            mCurrentWordLetters[i].gameObject.SetActive(false);
        }
        m_CurrentWord.SetActive(false);
    }
}
