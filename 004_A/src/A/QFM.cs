namespace A
{
	public enum QFM : sbyte
	{
		/// <summary>
		/// M (2) is listed before I (1), so declaration order does not match numeric order. Sort or
		/// compare by value, not by position in the list.
		/// </summary>
		G = 0, M = 2, I = 1
	}
}
