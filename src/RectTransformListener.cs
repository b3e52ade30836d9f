/*
 * Exposes Unity's rect-size-change callback as a UnityEvent set in the inspector, so other
 * components can react when this RectTransform's dimensions change.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class RectTransformListener : UIBehaviour { 
  [Serializable]
  public class RectTransformEvent : UnityEvent {}
 
  [SerializeField]
  private RectTransformEvent m_OnRectTransformDimensionsChange = new RectTransformEvent();
 
  protected override void OnRectTransformDimensionsChange() {
    if (m_OnRectTransformDimensionsChange != null) {
      m_OnRectTransformDimensionsChange.Invoke();
    }
  }
}
