/*
 * Public contract of four read-only properties, a read-write WMQ property K, and five methods.
 */
namespace A
{
	public interface NEQ
	{
		JIQ U
		{
			get;
		}

		UDQ O
		{
			get;
		}

		MKQ L
		{
			get;
		}

		int P
		{
			get;
		}

		WMQ K
		{
			get;
			set;
		}

		void G(ADQ I);

		void W(WIQ I);

		void S(ADQ I);

		void S();

		void Z(JIQ I);
	}
}
