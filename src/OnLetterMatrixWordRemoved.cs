/// <summary>
/// Callback type that takes a word string and returns an int.
/// </summary>
public delegate int OnLetterMatrixWordRemoved(string word);
