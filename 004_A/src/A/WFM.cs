/*
 * Declares a public contract of thirteen read-only properties, three of them typed DLM. NM and MM
 * return PB, and W returns an int.
 */
namespace A
{
	public interface WFM
	{
		DLM R
		{
			get;
		}

		CMM H
		{
			get;
		}

		OZM LM
		{
			get;
		}

		object V
		{
			get;
		}

		DLM K
		{
			get;
		}

		PNM F
		{
			get;
		}

		int I
		{
			get;
		}

		int G
		{
			get;
		}

		DLM D
		{
			get;
		}

		EYM P
		{
			get;
		}

		XFM.NQM J
		{
			get;
		}

		IYM Q
		{
			get;
		}

		DKM Z
		{
			get;
		}

		PB NM(int M);

		PB MM(int M, GDM L);

		int W();
	}
}
