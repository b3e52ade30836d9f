/// <summary>
/// Six states a matrix letter can be in, Normal through Landed.
/// </summary>
public enum MatrixLetterState
{
	Normal,
	Touching,
	Fading,
	WrongWord,
	Falling,
	Landed
}
