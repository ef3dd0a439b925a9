/*
 * Declares internal contracts made only of accessor and action methods, plus a holder of small
 * integer constants; nothing here carries behavior of its own.
 */
namespace A
{
	internal interface BFB
	{
		YAB EC();
		double UC();
		double RC();
		double LC();
		double HC();
		double SC();
		double DC();
		YAB FC();
		double KC();
		double OC();
		double NC();
		double WC();
		double ZC();
		DBC AC();
		bool YC();
		BFB MC();
		double TC();
		double JC();
		bool V();
		bool BC();
		bool IC();
		bool PC();
	}
	internal interface CFB
	{
		double L();
		double H();
		BFB S();
		BFB D();
	}
	internal interface BTB
	{
		void BC(TQB G);
		void MC();
		void YC();
	}
	internal interface CXB
	{
		void L(OQB G);
		bool H();
		double S();
		int D();
		bool F();
		void K();
		bool O(DBC G);
		bool W(DBC G);
		int T(DBC G);
		int Z(DBC G);
		int J(DBC G);
		int Q(DBC G);
	}
	/// <summary>
	/// Five groups of constants each restart at zero: G to U and R to D run 0 to 4, F to O run 0 to
	/// 2, W and T are 0 and 1, and the int group Z to V runs 0 to 3. Equal values across groups are
	/// therefore expected and must not be mixed.
	/// </summary>
	internal static class DXB
	{
		public const short G = 0;
		public const short M = 1;
		public const short I = 2;
		public const short P = 3;
		public const short U = 4;
		public const short R = 0;
		public const short L = 1;
		public const short H = 2;
		public const short S = 3;
		public const short D = 4;
		public const short F = 0;
		public const short K = 1;
		public const short O = 2;
		public const short W = 0;
		public const short T = 1;
		public const int Z = 0;
		public const int J = 1;
		public const int Q = 2;
		public const int V = 3;
	}
}
