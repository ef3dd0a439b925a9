/*
 * Rewires edges whose ends sit on non-leaf tree nodes. B replaces each such edge with a new edge
 * between leaves found under those tree nodes, registers it in the context, copies entries from
 * both optional maps, and then passes the old edge to graph.z. L trims the part lists of original
 * edges so that only the run between a given source and target stays.
 */
namespace S
{
	internal sealed class Dun
	{
		public static void B(DuL context, eL firstMap, eL secondMap)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = context.d();
			DuD tree = context.e();
			bool changed;
			Dz[] edges = graph.pQ();
			for (int h = 0; h < edges.Length; h++)
			{
				changed = false;
				Dz edge = edges[h];
				eP source = edge.c;
				eP target = edge.J;
				DRz sourceNode = tree.a(source);
				DRz targetNode = tree.a(target);
				if (!sourceNode.iw())
				{
					// Dus.K returns the first leaf its queue search reaches below the node, and
					// that leaf's graph node becomes the new endpoint.
					DRz sourceLeaf = (DRz) Dus.K(sourceNode);
					source = sourceLeaf.a();
					changed = true;
				}
				if (!targetNode.iw())
				{
					DRz targetLeaf = (DRz) Dus.K(targetNode);
					target = targetLeaf.a();
					changed = true;
				}
				if (!changed)
				{
					continue;
				}
				Dz newEdge = graph.Q(source, target);
				context.yR(newEdge);
				context.de(edge, newEdge);
				if (firstMap != null)
				{
					firstMap.h(newEdge, firstMap.u(edge));
				}
				if (secondMap != null)
				{
					secondMap.h(newEdge, secondMap.u(edge));
				}
				// The old edge is handed to graph.z only after its map entries have been copied to
				// the new edge.
				graph.z(edge);
			}
		}
		public static void L(DuL context, eM edges)
		{
			eD cursor = edges.c();
			while (cursor.L)
			{
				Dz edge = cursor.h;
				// For a chain, the first and last edges each trim the parts of their own original
				// edge; a single edge uses its own ends.
				eM chain = context.mF(edge);
				if (chain != null)
				{
					Dz first = (Dz) chain.Q;
					Dz firstOriginal = context.yf(first);
					if (firstOriginal != null)
					{
						TrimChain(context, context.P(firstOriginal), first.c, first.J);
					}
					Dz last = (Dz) chain.a;
					Dz lastOriginal = context.yf(last);
					if (lastOriginal != null)
					{
						TrimChain(context, context.P(lastOriginal), last.c, last.J);
					}
				}
				else
				{
					Dz original = context.yf(edge);
					if (original != null)
					{
						TrimChain(context, context.P(original), edge.c, edge.J);
					}
				}
				((Df) cursor).h();
			}
		}
		/// <summary>
		/// Passes to context.mm every part before the first one whose source is source, skips ahead
		/// to the first part whose source is target, and passes that part and all later ones. For
		/// parts a→b, b→c, c→d with source b and target c, a→b and c→d go to mm and b→c stays.
		/// </summary>
		private static void TrimChain(DuL context, eM parts, eP source, eP target)
		{
			eD cursor = parts.c();
			while (cursor.L && cursor.h.c != source)
			{
				context.mm(cursor.h);
				((Df) cursor).h();
			}
			while (cursor.L && cursor.h.c != target)
			{
				((Df) cursor).h();
			}
			while (cursor.L)
			{
				context.mm(cursor.h);
				((Df) cursor).h();
			}
		}
	}
}
