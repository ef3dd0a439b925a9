/*
 * Heap entry for GeZ, where Key orders it and Index holds its current slot.
 */
using System;

namespace p
{
	internal sealed class GlV
	{
		internal int Key;

		internal Wc Node;

		internal int Id;

		internal int Index;

		internal GlV(Wc node, int id)
		{
			this.Node = node;
			this.Id = id;
		}
	}
}
