/*
 * Represents one letter key on a circular keyboard. The letter setter picks the matching sprite,
 * Inside tests a tap against a circle of diameter m_Size around the position stored by
 * SetPosition, and the remaining methods drive the key's Animator through keyboard and
 * word-display states.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LetterKey : MonoBehaviour
{
    public const int SELECT_RESULT_WRONG = 1;
    public const int SELECT_RESULT_EXIST = 2;
    public const int SELECT_RESULT_RIGHT = 3;

    [System.NonSerialized]
    public Sprite[] mLetterImages;
    public SpriteRenderer[] m_LetterSprites;
    public Animator m_Animator;
    public float m_Size = 210; // 字母空间的直径

    private char mLetter;
    private bool mKeyboardActive = false;

    public char letter
    {
        get { return mLetter; }
        set
        {
            // Letters outside a–z, or any letter before the images are assigned, are ignored and
            // the key keeps its old letter.
            if (mLetterImages != null && 'a' <= value && value <= 'z')
            {
                mLetter = value;
                name = "" + value;
                for (int i = 0; i < m_LetterSprites.Length; i++)
                {
                    // Image index is the letter's offset from 'a', so 'c' uses index 2.
                    m_LetterSprites[i].sprite = mLetterImages[mLetter - 'a'];
                }
            }
        }
    }

    public float x { get; set; }
    public float y { get; set; }

    public void SetPosition(float x, float y)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.anchoredPosition3D = new Vector3(x, y, 0);
        this.x = x;
        this.y = y;
    }

    public void SetScale(float scale)
    {
        RectTransform rt = GetComponent<RectTransform>();
        // Scales compound: two calls with 0.5 leave the key and m_Size at a quarter, keeping the
        // hit circle matched to the drawn size.
        rt.localScale *= scale;
        m_Size *= scale;
    }

    public bool Inside(float x, float y)
    {
        // Squared distance against squared radius (m_Size / 2)^2 = m_Size^2 / 4; with 210 the
        // radius is 105, and the point must be in the same anchored coordinates SetPosition
        // stored.
        return (x - this.x) * (x - this.x) + (y - this.y) * (y - this.y) <= m_Size * m_Size / 4;
    }

    public bool keyboard_active
    {
        get { return mKeyboardActive; }
        set
        {
            // Triggers fire only when the state actually changes, so repeated sets do not restart
            // the animation.
            if (mKeyboardActive != value)
            {
                mKeyboardActive = value;
                if (value)
                {
                    m_Animator.SetTrigger("KeyboardDown");
                }
                else
                {
                    m_Animator.SetTrigger("KeyboardUp");
                }
            }
        }
    }

    public void KeyboardShuffle()
    {
        m_Animator.SetTrigger("KeyboardShuffle");
    }

    public void WordShow()
    {
        // Clears the hide state left by WordHide before showing.
        m_Animator.SetInteger("WordHideState", 0);
        m_Animator.SetTrigger("WordShow");
    }

    public void WordHide(int selectResult)
    {
        // selectResult is one of the SELECT_RESULT constants and picks which hide animation plays.
        m_Animator.SetInteger("WordHideState", selectResult);
        m_Animator.SetTrigger("WordHide");
    }
}
