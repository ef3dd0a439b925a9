/*
 * Exposes a single read-only object payload through its Data property.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IDataHolder {
		object Data { get; }
	}
}
