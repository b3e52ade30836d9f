/*
 * Draws a horizontal progress bar by sizing a mask to a percentage of the background's width and
 * optionally moving a thumb to the mask's edge; ExecuteInEditMode runs this in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MaskProgressBar : MonoBehaviour {
    public RectTransform m_Bg;
    public RectTransform m_Mask;
    public RectTransform m_Bar;
    public RectTransform m_Thumb;
    public int m_Progress = 0;

    private int mLastProgress = -1;

    private void Awake()
    {
        m_Mask.anchorMax = Vector2.zero;
        m_Mask.sizeDelta = m_Bg.sizeDelta;
        m_Bar.anchorMax = Vector2.zero;

        SetProgress(m_Progress);
    }

    public void SetProgress(int progress)
    {
        m_Progress = progress;
        // Progress is a percentage and is not clamped: a 400-wide background at 25 gives x = 100,
        // and at 0 or below the mask is hidden.
        float x = m_Bg.sizeDelta.x * progress / 100f;
        m_Mask.sizeDelta = new Vector2(x, m_Bg.sizeDelta.y);
        m_Mask.gameObject.SetActive(progress > 0);
        if (m_Thumb != null)
        {
            m_Thumb.anchoredPosition = new Vector2(x, 0);
        }
    }

	// Update is called once per frame
	public void Update () {

	}
}
