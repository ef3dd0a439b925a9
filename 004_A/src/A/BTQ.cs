/*
 * Public contract of five write-only properties and one three-argument method TP.
 */
namespace A
{
	public interface BTQ
	{
		CQQ BP
		{
			set;
		}

		double NP
		{
			set;
		}

		double FP
		{
			set;
		}

		double SP
		{
			set;
		}

		double VS
		{
			set;
		}

		void TP(ZOQ I, UDQ[] Q, MQQ D);
	}
}
