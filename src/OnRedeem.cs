/// <summary>
/// Callback type that receives a type string and an int value.
/// </summary>
public delegate void OnRedeem (string type, int value);
