/*
 * Declares a public contract with getter Q and several object-taking methods. P takes another CFO,
 * R and W return XFO, and H returns HML.
 */
namespace A
{
	public interface CFO
	{
		bool Q
		{
			get;
		}

		int Z();

		bool K(object M);

		bool F(object M);

		object I(object M);

		object D(object M, object L);

		object G(object M);

		void P(CFO M);

		void V();

		XFO R();

		HML H();

		XFO W();

		bool Equals(object o);

		int GetHashCode();
	}
}
