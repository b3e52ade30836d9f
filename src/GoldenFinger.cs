/// <summary>
/// Debug cheat commands sent by the native side (message 4104).
/// </summary>
public class GoldenFinger
{
    /// <summary>
    /// A command "delete_key:KEY" deletes the save entry KEY.
    /// </summary>
    public const string DELETE_KEY_PREFIX = "delete_key:";
}
