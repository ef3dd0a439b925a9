/*
 * Declares object-argument queries and updates plus QVC and DES results; it restates Equals and
 * GetHashCode, which any implementing class meets through System.Object's public methods.
 */
namespace A
{
	public interface IVC
	{
		int V();
		bool I
		{
			get;
		}
		bool Q(object S);
		bool Z(object S);
		object M(object S);
		object D(object S, object P);
		object J(object S);
		void H(IVC S);
		void U();
		QVC O();
		DES G();
		QVC W();
		bool Equals(object o);
		int GetHashCode();
	}
}
