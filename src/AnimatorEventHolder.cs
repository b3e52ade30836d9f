/*
 * Relays three animator callbacks to another object. Each method calls SendMessage on m_Callback
 * with its configured method name, and does nothing when that name is empty, so the receiver is
 * chosen in the inspector.
 */
using UnityEngine;

public class AnimatorEventHolder : MonoBehaviour
{
    public GameObject m_Callback;
    public string m_OnAnimatorStart;
    public string m_OnAnimatorEnd;
    public string m_OnAnimatorEvent;

    public void OnAnimatorStart()
    {
        if (!string.IsNullOrEmpty(m_OnAnimatorStart))
        {
            m_Callback.SendMessage(m_OnAnimatorStart);
        }
    }

    public void OnAnimatorEnd()
    {
        if (!string.IsNullOrEmpty(m_OnAnimatorEnd))
        {
            m_Callback.SendMessage(m_OnAnimatorEnd);
        }
    }

    public void OnAnimatorEvent()
    {
        if (!string.IsNullOrEmpty(m_OnAnimatorEvent))
        {
            m_Callback.SendMessage(m_OnAnimatorEvent);
        }
    }
}
