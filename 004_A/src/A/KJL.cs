/*
 * Public contract of fourteen properties, all read-only except XL; S and F share the type YQL, and
 * D and U share PFL.
 */
namespace A
{
	public interface KJL
	{
		KML WL
		{
			get;
		}

		YF H
		{
			get;
		}

		WG I
		{
			get;
		}

		YQL S
		{
			get;
		}

		PFL D
		{
			get;
		}

		YQL F
		{
			get;
		}

		PFL U
		{
			get;
		}

		System.Object G
		{
			get;
		}

		System.Object R
		{
			get;
		}

		System.Object V
		{
			get;
		}

		bool LL
		{
			get;
		}

		bool ML
		{
			get;
		}

		AML Q
		{
			get;
		}

		/// <summary>
		/// This is the only settable member, so any change through this interface goes through it.
		/// </summary>
		bool XL
		{
			get;
			set;
		}
	}
}
