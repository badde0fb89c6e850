/// <summary>
/// Three rounds, given the values 0, 1 and 2 in order.
/// </summary>
public enum QG_Round
{
	One = 0,
	Two = 1,
	Three = 2
}
