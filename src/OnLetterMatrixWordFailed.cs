/// <summary>
/// Callback type that receives a word string and returns nothing.
/// </summary>
public delegate void OnLetterMatrixWordFailed(string word);
