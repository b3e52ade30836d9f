/*
 * Two SimpleJSON text output modes: compact, or indented for readability.
 */
namespace SimpleJSON
{
    public enum JSONTextMode
    {
        Compact,
        Indent
    }
}
