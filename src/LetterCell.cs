/*
 * One grid cell showing a letter sprite, a background and an optional coin. The letterState setter
 * is the one place that switches the letter wrapper, background sprite and animator trigger, and
 * entering Hint or Visible removes the coin. CrosswordPanel sets the sprite fields before letter
 * and state, and SetPositionAndSize scales the letter to the cell size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 字母块的定义，显示一个字母、背景和金币标记。
/// </summary>
[ExecuteInEditMode]
public class LetterCell : MonoBehaviour
{
    [NonSerialized]
    public Sprite[] mLetterImages;  // 所有的字母精灵图片

    [NonSerialized]
    public Sprite mBgImage1;  // 展示时的背景颜色(即明亮色)

    [NonSerialized]
    public Sprite mBgImage2;  // 展示时的背景颜色(灰暗色)

    [NonSerialized]
    public Sprite mBgImageSpecial;  // 展示时的背景颜色(土黄色)

    private char mLetter;           // 该字母块上展示的内容
    private LetterState mLetterState; // 字母块的形式，是空白没有字母呢？还是灰暗色表示提示，还是高亮色表示成功填入。
    private bool mCoin;

    // 外部添加的引用
    public SpriteRenderer[] m_LetterSprites;      // 当比较大时，通过几个小块来拼一个大的字母图片

    public GameObject m_LetterWrapper;
    public Image m_Background;              // 背景图片修改之后，会自动切换了
    public Image m_CoinImage;               // 金币图片
    public Animator m_Animator;

    // 字母块的参考边长，用于计算字母的缩放
    public float m_Size = 210;

    public char letter
    {
        set
        {
            // Only lowercase a to z is accepted, and only once mLetterImages is set; any other
            // value leaves the letter unchanged. The sprite index is the offset from 'a', so 'c'
            // uses entry 2, and every piece in m_LetterSprites gets the same sprite.
            if (mLetterImages != null && 'a' <= value && value <= 'z')
            {
                mLetter = value;
                name = string.Empty + value;
                for (int i = 0; i < m_LetterSprites.Length; ++i)
                {
                    m_LetterSprites[i].sprite = mLetterImages[mLetter - 'a'];
                }
            }
        }
        get
        {
            return mLetter;
        }
    }

    public LetterState letterState
    {
        get
        {
            return mLetterState;
        }

        set
        {
            mLetterState = value;
            switch (value)
            {
                case LetterState.Invisible:
                    m_LetterWrapper.SetActive(false);
                    m_Background.overrideSprite = mBgImage1;
                    break;
                case LetterState.Hint:
                    m_LetterWrapper.SetActive(true);
                    m_Background.overrideSprite = mBgImage1;
                    // While CrosswordMain.sSettingPuzzle is set, a hint uses the cycling trigger
                    // and a reveal plays no animation.
                    if (!CrosswordMain.sSettingPuzzle) {
                        m_Animator.SetTrigger("PanelHint");
                    } else {
                        m_Animator.SetTrigger("PanelHintCycle");
                    }
                    // The background is set before the coin is cleared, and clearing the coin only
                    // hides its image, so the state's background stays.
                    coin = false;
                    break;
                case LetterState.Visible:
                    m_LetterWrapper.SetActive(true);
                    m_Background.overrideSprite = mBgImage2;
                    if (!CrosswordMain.sSettingPuzzle) {
                        m_Animator.SetTrigger("PanelShow");
                    }
                    coin = false;
                    break;
            }
        }
    }

    public bool coin {
        get {
            return mCoin;
        }

        set {
            // Only a change from false to true shows the coin and switches to the special
            // background; a change from true to false just hides the coin image.
            if (!mCoin && value) {
                m_CoinImage.gameObject.SetActive(true);
                m_Background.overrideSprite = mBgImageSpecial;
            } else if (mCoin && !value) {
                m_CoinImage.gameObject.SetActive(false);
            }
            mCoin = value;
        }
    }

    public int row
    {
        set;
        get;
    }

    public int col
    {
        set;
        get;
    }

    #region

    private void Awake()
    {
        // Every cell starts hidden when it is created.
        letterState = LetterState.Invisible;
    }

    #endregion

    /// <summary>
    /// 设置字母块位置和尺寸
    /// </summary>
    public void SetPositionAndSize(float x, float y, float width, float height)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.localPosition = Vector3.zero;
        rt.anchoredPosition3D = new Vector3(x, y, 0);
        rt.sizeDelta = new Vector2(width, height );
        // The letter wrapper is scaled by width * 110 / m_Size. With the default m_Size of 210, a
        // 105-unit cell gives a factor of 55.
        rt.localScale = Vector3.one;

        /* 字母也进行缩放 */
        float factor = width * 110 / m_Size;
        (m_LetterWrapper.transform as RectTransform).localScale = new Vector3(factor, factor, factor);
    }

    public void ShowExist() {
        // The exist animation plays only on revealed cells, and not while a puzzle is being set.
        if (letterState == LetterState.Visible && !CrosswordMain.sSettingPuzzle) {
            m_Animator.SetTrigger("PanelExist");
        }
    }

}
