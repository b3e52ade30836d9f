/*
 * Holds two dictionary text assets plus an input and an output text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class DictQuery : MonoBehaviour {


    public TextAsset m_DictionaryText1;
    public TextAsset m_DictionaryText2;
    public Text m_Input;
    public Text m_Output; 
}
