/*
 * Declares a public contract of four read-only doubles and two methods that each take two doubles.
 */
namespace A
{
	public interface GDM
	{
		double S
		{
			get;
		}

		double U
		{
			get;
		}

		double J
		{
			get;
		}

		double Z
		{
			get;
		}

		void Q(double M, double L);

		void F(double M, double L);
	}
}
