/*
 * Internal contract with a single parameterless method, U, returning a bool.
 */
namespace A {
internal interface YCU {
	bool U();
}
}
