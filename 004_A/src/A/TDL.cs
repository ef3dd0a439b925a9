namespace A
{
	internal interface TDL : EDL
	{
		new double F();

		new void NM(double M);

		new double K();

		new void MM(double M);

		new double I();

		new void LM(double M);

		void G();

		void P(EDL M);

		void V(double M, double L, double O);

		void R(EDL M, double L);

		void H();

		void W(double M);

		void OM(double M, double L, double O);

		void EM(double M);
	}
}
