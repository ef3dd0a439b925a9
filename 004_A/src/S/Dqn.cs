/*
 * Internal interface extending KP with an IComparer getter and two methods returning untyped
 * objects.
 */
namespace S {
	internal interface Dqn : KP {
		System.Collections.IComparer eR();
		object ew();
		object ee();
	} // Dqn
}
