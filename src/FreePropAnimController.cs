/*
 * Plays a delayed two-stage "turn to free" animation on a prop item and restores the item on
 * Dismiss. PlayTurnToFreeAnim sets m_IsFree and schedules stage one after 0.5 s, and stage one
 * schedules stage two after 2 s. Each stage returns early when m_IsFree is false, so a Dismiss in
 * between stops pending stages.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FreePropAnimController : MonoBehaviour
{
	public Animator m_Animator;
	public GameObject m_FreeBling;
	public GameObject m_TurnToFree;
	public GameObject m_TextBg;
	public GameObject m_ItemTp;

	public bool m_IsFree;

	public Action onDismiss{set;get;}

	public void PlayTurnToFreeAnim() {
		Debug.Log ("PlayTurnToFreeAnim");
		m_IsFree = true;

		Invoke("DoPlayTurnToFreeAnim", 0.5f);
	}

	private void DoPlayTurnToFreeAnim() {
		if(!m_IsFree){
			return;
		}
		m_ItemTp.SetActive(false);
		m_FreeBling.SetActive (false);
		m_TurnToFree.SetActive (true);
		m_TextBg.SetActive(true);
		m_Animator.Play ("word1");

		Invoke("PlayFreeBlingAnim", 2.0f);
	}

	private void PlayFreeBlingAnim() {
		if(!m_IsFree){
			return;
		}
		Debug.Log ("PlayFreeBlingAnim");
		m_ItemTp.SetActive(false);
		m_FreeBling.SetActive (true);
		m_TurnToFree.SetActive (false);
		m_TextBg.SetActive(true);

		m_Animator.Play ("word");
	}

	public void Dismiss() {
		m_IsFree = false;
		m_ItemTp.SetActive(true);
		m_FreeBling.SetActive (false);
		m_TurnToFree.SetActive (false);
		m_TextBg.SetActive(false);
		if(onDismiss!=null)
		{
			onDismiss();
			// Cleared after the call so the callback fires once per assignment.
			onDismiss = null;
		}
	}
}
