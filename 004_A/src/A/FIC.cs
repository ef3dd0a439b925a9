/*
 * Factory methods that return new instances behind interface types; overloads taking a DES pass it
 * to the new object's constructor.
 */
namespace A
{
	public static class FIC
	{
		public static DBE S()
		{
			return new IES();
		}
		public static DBE S(DES S)
		{
			return new IES(S);
		}
		public static IVC P()
		{
			return new VAC();
		}
		public static QVC L()
		{
			return new IAC();
		}
		public static QVC L(DES S)
		{
			return new IAC(S);
		}
		public static QVC T()
		{
			return new XAC();
		}
		public static QVC T(DES S)
		{
			return new XAC(S);
		}
	}
}
