using System;
namespace A
{
	/// <summary>
	/// This class provides several convenience methods to map
	/// Nodes and Edges between the original graph and a QIS.
	/// </summary>
	internal class MAS : EAS
	{

		public MAS(ZIS iml)
		{
			this.alz = iml;
		}

		/// <summary>
		/// Gets the original graph.
		/// </summary>
		/// <returns> The original graph.
		/// </returns>
		public virtual CQE S()
		{
			// Returns null while the algorithm has no current result, and callers pass that null
			// on instead of throwing.
			QIS rg = alz.NE();
			if (rg == null)
			{
				return null;
			}
			else
			{
				return (CQE) rg.KE();
			}
		}

		/// <summary> Get the node copy in the given QIS for a given node in the original
		/// graph.
		/// </summary>
		/// <param name="node">The original node.
		/// </param>
		/// <returns> The copied node within the original graph, or null if there is no graph.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// If the node is null.
		/// </exception>
		public virtual KSE S(Object node)
		{
			if (node == null)
			{
				throw new System.ArgumentNullException("Node must not be null");
			}
			CQE tmpCoreGraph = S();
			if (tmpCoreGraph == null)
			{
				return null;
			}
			return tmpCoreGraph.KP(node);
		}


		/// <summary>
		/// This method retrieves the edge contained in the given core
		/// for the given edge in the original graph.
		/// </summary>
		/// <param name="edge">The original edge.
		/// </param>
		/// <returns> The copied edge in the given CoreGraph, or null if there is no graph.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// If the edge is null.
		/// </exception>
		public virtual ABE P(Object edge)
		{
			if (edge == null)
			{
				throw new System.ArgumentNullException("Edge must not be null");
			}
			CQE tmpCoreGraph = S();
			if (tmpCoreGraph == null)
			{
				return null;
			}
			return tmpCoreGraph.FP(edge);
		}

		/// <summary>
		/// Gets the node position for a given node in the original graph.
		/// </summary>
		/// <param name="node">The node in the original graph.
		/// </param>
		/// <returns> The position or null if the result does not contain
		/// the node.
		/// </returns>
		public virtual UIS S(KSE node)
		{
			KSE ccNode = S((Object) node);
			// A copy whose H is null no longer belongs to a graph, so no position is looked up for
			// it.
			if (ccNode != null && ccNode.H != null)
			{
				QIS tempRG;
				tempRG = alz.NE();
				try
				{
					return tempRG.U(ccNode);
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			// not a node of the current graph
			return null;
		}

		/// <summary>
		/// Gets the bend position for a given edge in the original graph.
		/// </summary>
		/// <param name="edge">The edge in the original graph.
		/// </param>
		/// <returns> The first bend position or null if the result does not contain
		/// the edge.
		/// </returns>
		public virtual HIS S(ABE edge)
		{
			ABE ccNode = P((Object)edge);
			if (ccNode != null && ccNode.H != null)
			{
				QIS tempRG;
				tempRG = alz.NE();
				try
				{
					return tempRG.O(ccNode);
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			// not an edge of the current graph
			return null;
		}

		public override JIS.MIS RE(JIS rt,Object o)
		{
			ABE e;
			// An edge already owned by the current graph is used directly; any other object is
			// mapped to its copy first.
			if (o is ABE && ((ABE) o).H == this.S())
			{
				e = (ABE) o;
			}
			else
			{
				e = this.P(o);
			}
			if (e == null)
			{
				return null;
			}
			return rt.P(e);
		}

		public override JIS.DIS KE(JIS rt, Object o)
		{
			KSE n;
			if (o is KSE && ((KSE) o).H == this.S())
			{
				n = (KSE) o;
			}
			else
			{
				n = this.S(o);
			}
			if (n == null)
			{
				return null;
			}
			return rt.P(n);
		}
	}
}
