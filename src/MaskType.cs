/// <summary>
/// Four mask kinds, one for each side: top, bottom, left, right.
/// </summary>
public enum MaskType
{
	Top,
	Bottom,
	Left,
	Right
}
