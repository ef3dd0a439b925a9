/*
 * Internal interface exposing one parameterless method that returns an untyped object.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S {
	internal interface Dub {
		object gx();
	}
}
