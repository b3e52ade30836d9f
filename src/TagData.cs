/*
 * Per-GameObject int and runtime-only object, read and written by SceneUtil's tag helpers.
 */
using UnityEngine;

public class TagData : MonoBehaviour {
    public int data = 0;
    [System.NonSerialized]
    public object obj = null;
}
