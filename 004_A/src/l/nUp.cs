namespace l
{
	public interface nUp
	{
		void Oz(DH p0, object p1);

		void Mf(DH p0, object p1);

		DH OB();

		DH P
		{
			get;
		}

		void OR();

		bool wp(DH p0);

		object ws(DH p0);

		bool G
		{
			get;
		}

		int OK();
	}
}
