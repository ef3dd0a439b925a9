/*
 * Public contract of mostly read-only properties over YF, WG and HJL values, plus three methods;
 * two return WH, and one of those takes an extra WOL.
 */
namespace A
{
	public interface OJL
	{
		YF F
		{
			get;
		}

		WH WL(int W);

		WH LL(int W, WOL L);

		EF U
		{
			get;
		}

		int R();

		IML ML
		{
			get;
		}

		System.Object G
		{
			get;
		}

		YF I
		{
			get;
		}

		WG Q
		{
			get;
		}

		int H
		{
			get;
		}

		int S
		{
			get;
		}

		YF V
		{
			get;
		}

		HJL D
		{
			get;
		}

		/// <summary>
		/// Its type is the nested KXL declared inside PJL.
		/// </summary>
		PJL.KXL O
		{
			get;
		}

		YJL T
		{
			get;
		}

		NZL K
		{
			get;
		}
	}
}
