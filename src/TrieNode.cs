public class TrieNode
{
    /// <summary>
    /// 26个英文
    /// </summary>
    public const int SIZE = 26;

    /// <summary>
    /// 26叉树
    /// </summary>
    public TrieNode[] mChildren;

    /// <summary>
    /// 标记当前节点是否为一个单词结尾(例如she)
    /// </summary>
    public bool mIsEnd;

    /// <summary>
    /// 记录单词(先只支持英文单词)
    /// </summary>
    public string mWord;

    /// <summary>
    /// mWord stays null until a caller fills it; a node starts with no children.
    /// </summary>
    public TrieNode()
    {
        mChildren = new TrieNode[SIZE];
        mIsEnd = false;
    }
}
