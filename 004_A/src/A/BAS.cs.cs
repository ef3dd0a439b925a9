/*
 * Internal contract whose methods mostly act on a KSE with one or two double arguments; two of its
 * methods return types nested inside JIS.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{

	internal interface BAS
	{
		void D(KQS S);
		void J(VAS S);
		bool H();
		void U(VAS S);
		bool O();
		void G(ABE S, double P);
		void W(KSE S, double P);
		void BE(KSE S, double P);
		void EE(KSE S, double P);
		void SE(KSE S, double P);
		void CE(KSE S, double P);
		void NE(KSE S, double P);
		void PE(KSE S, OZS P);
		void LE(KSE S, double P, double L);
		void TE(KSE S);
		JIS.MIS RE(JIS S, object P);
		JIS.DIS KE(JIS S, object P);
	}
}
