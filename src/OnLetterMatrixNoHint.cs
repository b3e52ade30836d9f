/// <summary>
/// Callback type with no arguments and no return value, carrying no data.
/// </summary>
public delegate void OnLetterMatrixNoHint();
