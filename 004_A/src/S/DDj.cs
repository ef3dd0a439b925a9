/*
 * Declares twenty parameterless members returning DDu, double, eP, bool or DDj values.
 */
namespace S
{
	internal interface DDj
	{
		DDu h0();
		double h1();
		double h2();
		double h3();
		double h4();
		double h5();
		double h6();
		DDu h7();
		double h9();
		double ia();
		double ib();
		double ic();
		double ie();
		eP h8();
		bool hz();
		DDj hy();
		double id();
		double @if();
		bool hw();
		bool hx();
	}
}
