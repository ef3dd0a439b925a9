/*
 * Builds a copy of a graph, recording in th each copy's original and in tg each original's copy,
 * for nodes and edges alike. S methods map copy to original and P methods original to copy; the
 * cursor methods carry map values across through these lookups.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
	internal class TBS : Graph
	{
		internal IVC tg;
		internal IVC th;
		
		public TBS(Graph graph)
		{
			th = new VAC();
			tg = new VAC();

			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE copy = IE();
				th.D(copy, nodeCursor.RE);
				tg.D(nodeCursor.RE, copy);
				nodeCursor.G();
			}
			for (YBE edgeCursor = graph.ZS(); edgeCursor.O; edgeCursor.G())
			{
				ABE edge = edgeCursor.PE;
				// Copy edges join the copies of the original ends, so every node is copied first.
				ABE copyEdge = ZE((KSE)tg.M(edge.O), (KSE)tg.M(edge.G));
				th.D(copyEdge, edge);
				tg.D(edge, copyEdge);
			}
		}
		
		public virtual KSE S(KSE node)
		{
			return (KSE)th.M(node);
		}
		
		public virtual KSE P(KSE node)
		{
			return (KSE)tg.M(node);
		}
		
		public virtual ABE S(ABE edge)
		{
			return (ABE)th.M(edge);
		}
		
		public virtual ABE P(ABE edge)
		{
			return (ABE)tg.M(edge);
		}
		
		/// <summary>
		/// Cursor items are copies; each gets its original's value.
		/// </summary>
		public virtual void S(JU cursor, OBE source, WBE target)
		{
			while (cursor.O)
			{
				object item = cursor.SE;
				target.G(item, source.J(th.M(item)));
				cursor.G();
			}
		}
		
		public virtual void P(JU cursor, OBE source, WBE target)
		{
			while (cursor.O)
			{
				object item = cursor.SE;
				target.O(item, source.D(th.M(item)));
				cursor.G();
			}
		}
		
		public virtual void L(JU cursor, OBE source, WBE target)
		{
			while (cursor.O)
			{
				object item = cursor.SE;
				target.G(item, source.J(tg.M(item)));
				cursor.G();
			}
		}
		
		public virtual UBE S(UBE edges)
		{
			UBE result = new UBE();
			YBE edgeCursor = edges.DS();
			while (edgeCursor.O)
			{
				ABE edge = (ABE)edgeCursor.PE;
				result.M(S(edge));
				
				edgeCursor.G();
			}
			return result;
		}
	}
}
