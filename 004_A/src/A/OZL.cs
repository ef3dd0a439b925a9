namespace A
{
	internal interface OZL
	{
		ASL T(int M);

		ASL S(int M);

		ASL U(int M);

		double J(int M);

		double Z(int M);

		double Q(int M);

		int F(int M);

		NMM K();

		void I(PNM M);

		CMM D();
	}
}
