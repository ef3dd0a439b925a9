/*
 * NFy holds fixed values for one node: its graph, its DDj, a source and a target radius, a weight
 * factor, an edge length, and x and y. Each is returned unchanged by a getter.
 */
using zaldaNia.jalsaTro.Geometry;
using zaldaNia.jalsaTro.Layout;
using zaldaNia.jalsaTro.Layout.Organic;
namespace S
{
	internal static class DKa
	{
		internal sealed class NFy
		{
			private readonly Def graph;
			private readonly DDj node;
			private readonly double sourceRadius;
			private readonly double targetRadius;
			private readonly double weightFactor;
			private readonly double edgeLength;
			private readonly double x;
			private readonly double y;

			/// <summary>
			/// graph is taken as DDK but stored as Def, which compiles only because DDK converts to
			/// Def.
			/// </summary>
			public NFy(DDK graph, DDj node, double sourceRadius, double targetRadius,
				double weightFactor, double edgeLength, double x, double y) {
				this.graph = graph;
				this.node = node;
				this.sourceRadius = sourceRadius;
				this.targetRadius = targetRadius;
				this.weightFactor = weightFactor;
				this.edgeLength = edgeLength;
				this.x = x;
				this.y = y;
			}

			public Def e() {
				return graph;
			}

			public DDj a() {
				return node;
			}

			public double g() {
				return edgeLength;
			}

			public double f() {
				return x;
			}

			public double d() {
				return y;
			}

			public double h() {
				return sourceRadius;
			}

			public double c() {
				return targetRadius;
			}

			public double b() {
				return weightFactor;
			}
		}
	}
}
