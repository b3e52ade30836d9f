/// <summary>
/// A message between layers, or from the native side, modelled on android.os.Message. The native
/// side sends it as text "what|arg1|arg2|extra", the same form AppUtils.SendHostMessage writes.
/// </summary>
public class Message
{
    public int what;
    public int arg1;
    public int arg2;
    public object obj;
    public string extra;

    public static Message Obtain(int what, int arg1 = 0, int arg2 = 0, object obj = null)
    {
        Message msg = new Message();
        msg.what = what;
        msg.arg1 = arg1;
        msg.arg2 = arg2;
        msg.obj = obj;
        return msg;
    }

    /// <summary>
    /// Missing ints give 0 and a missing extra gives null; the extra is the rest of the text and
    /// may itself contain '|'.
    /// </summary>
    public static Message Obtain(string msgString)
    {
        string[] parts = msgString.Split(new char[] { '|' }, 4);
        Message msg = new Message();
        int.TryParse(parts[0], out msg.what);
        if (parts.Length > 1)
        {
            int.TryParse(parts[1], out msg.arg1);
        }
        if (parts.Length > 2)
        {
            int.TryParse(parts[2], out msg.arg2);
        }
        if (parts.Length > 3)
        {
            msg.extra = parts[3];
        }
        return msg;
    }
}
