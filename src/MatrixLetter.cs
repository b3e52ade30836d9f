/*
 * Represents one cell of a letter grid: it holds the cell's grid position, id and guide or
 * candidate data, shows its character through sprites and drives an Animator when its state
 * changes. Setting letter renames the game object and swaps the image on every sprite renderer.
 * Setting state fires an animation trigger chosen from both the previous state and the new one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MatrixLetter : AABox {

	/// <summary>
	/// Not serialized, so this array has to be assigned at runtime before letter is set; while it
	/// is null, setting letter renames the object but leaves every sprite as it was.
	/// </summary>
	[NonSerialized]
	public Sprite[] mLetterImages;
	public SpriteRenderer[] m_LetterSprites;			
    public Animator m_Animator;

    public int row {
        get;
        set;
    }

    public int col {
        get;
        set;
    }

    public int id {
        get;
        set;
    }

    public bool touchableInGuide {
        get;
        set;
    }

    public string candidateWord {
        get;
        set;
    }

    public int candidateDirection {
        get;
        set;
    }

    private char mLetter;

    public char letter {
		get {
			return mLetter;
		}
		set {
            mLetter = value;
            name = "" + value;
			// Only lowercase a to z changes sprites, and the index is the offset from 'a', so 'c'
			// picks mLetterImages[2]. Any other character still renames the object but keeps the
			// old images. Every renderer gets the same sprite.
			if (mLetterImages != null && 'a' <= value && value <= 'z') {
				for (int i = 0; i < m_LetterSprites.Length; i++) {
                    m_LetterSprites[i].sprite = mLetterImages[mLetter - 'a'];
                }
			}
        }
    }

    private MatrixLetterState mState;
    public MatrixLetterState state {
        get {
            return mState;
        }
        set {
            // The switch reads mState before it is overwritten below, so the trigger depends on
            // the transition. For example, Touching to Normal fires KeyboardUp, while Normal to
            // Normal fires nothing.
            switch (value) {
                case MatrixLetterState.Normal: {
                        if (mState == MatrixLetterState.Touching) {
                            m_Animator.SetTrigger("KeyboardUp");
                        }
                    }
                    break;
                case MatrixLetterState.Touching: {
                        if(mState == MatrixLetterState.Normal) {
                            m_Animator.SetTrigger("KeyboardDown");
                        }
                    }
                    break;
                case MatrixLetterState.Fading: {
                        if (mState == MatrixLetterState.Touching) {
                            m_Animator.SetTrigger("CorrectWord");
                        }
                    }
                    break;
                case MatrixLetterState.WrongWord: {
                        if (mState == MatrixLetterState.Touching) {
                            m_Animator.SetTrigger("WrongWord");
                        }
                    }
                    break;
                // Entering Falling fires no trigger.
                case MatrixLetterState.Falling: {
                            break;
                    }
                case MatrixLetterState.Landed: {
                        position = position;
                    }
                    break;
            }
            mState = value;
        }
    }

    /// <summary>
    /// Write-only: every assignment fires a trigger, Dim for true and Normal for false, even if the
    /// value is unchanged.
    /// </summary>
    public bool dim {
        set {
            if (value) {
                m_Animator.SetTrigger("Dim");
            } else {
                m_Animator.SetTrigger("Normal");
            }
        }
    }
}
