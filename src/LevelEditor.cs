/*
 * Runs in edit mode and keeps serialized level inputs: dictionary text, letters, word list, a JSON
 * string and a special word's direction, row and column. It also has private fields for the
 * dictionary size, parsed JSON, a CrosswordMain and the special word's cells.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LevelEditor : MonoBehaviour
{

    public TextAsset m_DictionaryText;
    [SerializeField]
    public string mLetters;
    [SerializeField]
    public string mAllWords;
    [SerializeField]
    public string mJsonString;

    [SerializeField]
    public bool mSpecialWordHorizontal;
    [SerializeField]
    public int mSpecialWordRow = 0;
    [SerializeField]
    public int mSpecialWordCol = 0;
    private string mSpecialWord;

    private int mDictionarySize;
	private SimpleJSON.JSONNode mJson;
    private CrosswordMain mCrosswordMain;
    private List<LetterCell> mSpecialWordCells = new List<LetterCell>();
}
