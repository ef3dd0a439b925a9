/*
 * Factory methods that return RE instances of three kinds, each with a no-argument form and a form
 * that takes an existing RE.
 */
namespace b
{
	public static class YGV
	{
		public static RE e() => new Rt();

		public static RE u(RE a) => new Rt(a);

		public static RE Q() => new bU();

		public static RE l(RE a) => new bU(a);

		public static RE H() => new YRV();

		public static RE PF(RE a) => new YRV(a);
	}
}
