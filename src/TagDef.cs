/*
 * Holds GameObject tag names as strings, including Unity's built-in EditorOnly tag.
 */
using UnityEngine;

public class TagDef
{
    public const string TAG_EDITOR_ONLY = "EditorOnly";
    public const string TAG_DYNAMIC_ATTACH = "DynamicAttach";
}
