/// <summary>
/// Three visibility levels for a letter, numbered zero through two.
/// </summary>
public enum LetterState
{
	Invisible = 0,
	Hint = 1,
	Visible = 2
}
