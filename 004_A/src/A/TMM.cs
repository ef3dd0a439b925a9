namespace A
{
	public interface TMM : EMM
	{
		void P(object M, object L);

		object K(object M);

		void V(object M, bool L);

		bool I(object M);

		void R(object M, double L);

		double D(object M);

		void H(object M, int L);

		int G(object M);
	}
}
