/*
 * Declares a public contract of object getters J and Z, method Q and redeclared equality members.
 */
namespace A
{
	public interface BYO
	{
		object J
		{
			get;
		}

		object Z
		{
			get;
		}

		bool Equals(object o);

		int GetHashCode();

		object Q(object M);
	}
}
