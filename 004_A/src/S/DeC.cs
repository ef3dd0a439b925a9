/*
 * Internal interface pairing two double-valued methods with two methods that return DDj.
 */
namespace S {
	internal interface DeC {
		double al();

		double am();

		DDj an();

		DDj ao();
	}
}
