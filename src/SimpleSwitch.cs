/*
 * Shows exactly one of two objects: m_Off when off is true, otherwise m_On.
 */
using UnityEngine;

public class SimpleSwitch : MonoBehaviour {
    public GameObject m_Off;
    public GameObject m_On;

    public void Switch(bool off)
    {
        m_On.SetActive(!off);
        m_Off.SetActive(off);
    }
}
