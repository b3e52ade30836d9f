/*
 * Stores lowercase words in a prefix tree whose TrieNode children are indexed by letter offset
 * from 'a', counting nodes as they are created. Insert builds paths and marks word ends, and Query
 * walks the same path.
 */
using System;

public class TrieTree
{
    private TrieNode mRoot;

    public TrieTree()
    {
        mRoot = new TrieNode();
        ++nodeCount;
    }

    /// <summary>
    /// Includes the root, so an empty tree reports 1.
    /// </summary>
    public int nodeCount { get; set; }

    public TrieNode GetRoot()
    {
        return mRoot;
    }

    public void Insert(string word)
    {
        TrieNode cur = mRoot;
        for (int i = 0; i < word.Length; ++i)
        {
            // Characters outside 'a' plus TrieNode.SIZE letters throw, so uppercase or punctuation
            // must be converted before insert.
            int index = word[i] - 'a';
            if (index < 0 || index >= TrieNode.SIZE)
            {
                throw new Exception("Invalid word: " + word + ", not all lowercase.");
            }
            if (cur.mChildren[index] == null)
            {
                cur.mChildren[index] = new TrieNode();
                ++nodeCount;
            }
            cur = cur.mChildren[index];
        }
        // Inserting a word again creates no nodes; only the end mark and the stored word are set
        // again.
        cur.mIsEnd = true;
        cur.mWord = word;
    }

    public bool Query(string word)
    {
        TrieNode cur = mRoot;
        for (int i = 0; i < word.Length; ++i)
        {
            int index = word[i] - 'a';
            if (index < 0 || index >= TrieNode.SIZE)
            {
                throw new Exception("Invalid word: " + word + ", not all lowercase.");
            }
            cur = cur.mChildren[index];
            if (cur == null)
            {
                return false;
            }
        }
        // A path that exists only as a prefix of inserted words returns false, and an empty query
        // returns the root's end mark.
        return cur.mIsEnd;
    }
}
