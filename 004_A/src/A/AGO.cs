namespace A
{
	public interface AGO
	{
		bool Q
		{
			get;
		}

		DLM I
		{
			get;
		}

		bool F(DLM M);

		void K(DLM M, int L);

		DLM D();

		void G(DLM M, int L);

		void P();

		int V(DLM M);

		void R();
	}
}
