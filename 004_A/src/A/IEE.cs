/*
 * Extends WBE with object-keyed writes and reads paired by type: H with Q for object, U with M for
 * bool, O with D for double, and G with J for int.
 */
namespace A
{
	public interface IEE : WBE
	{
		void H(object S, object P);
		object Q(object S);
		void U(object S, bool P);
		bool M(object S);
		void O(object S, double P);
		double D(object S);
		void G(object S, int P);
		int J(object S);
	}
}
