using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the title Text of a layer or prefab, so SceneUtil.SetTitle can set it on the root.
/// </summary>
public class TextHolder : MonoBehaviour
{
    public Text m_Text;

    public void SetText(string text)
    {
        SceneUtil.SetText(m_Text.gameObject, text);
    }
}
