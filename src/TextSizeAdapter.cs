using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits next to a Text and sets its RectTransform width to fit the text: m_CharWidth per
/// character plus m_Padding. SceneUtil.SetText calls it after each change.
/// </summary>
public class TextSizeAdapter : MonoBehaviour
{
    public float m_CharWidth = 30f;
    public float m_Padding = 0f;

    public void UpdateTextSize()
    {
        RectTransform rt = GetComponent<RectTransform>();
        string text = GetComponent<Text>().text;
        rt.sizeDelta = new Vector2(text.Length * m_CharWidth + m_Padding, rt.sizeDelta.y);
    }
}
