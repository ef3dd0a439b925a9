/*
 * Public interface combining eP-keyed methods with read-only properties E and A and an
 * int-returning fd.
 */
namespace S {
	public interface Dqv {
		void dz(eP p0, object p1);
		void fp(eP p0, object p1);
		eP fS();
		eP E
		{
			get;
		}
		void fw();
		bool Tp(eP p0);
		object TO(eP p0);
		bool A
		{
			get;
		}
		int fd();
	}
}
