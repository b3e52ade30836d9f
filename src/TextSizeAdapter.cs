using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits next to a Text and sets its RectTransform width to fit the text: m_CharWidth per
/// character. SceneUtil.SetText calls it after each change.
/// </summary>
public class TextSizeAdapter : MonoBehaviour
{
    public float m_CharWidth = 30f;

    public void UpdateTextSize()
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(GetComponent<Text>().text.Length * m_CharWidth, rt.sizeDelta.y);
    }
}
