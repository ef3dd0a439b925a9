/*
 * Directed edge that holds its source, target and owning graph, plus the four link fields through
 * which Node threads it into the source's outgoing list and the target's incoming list; the
 * constructor hands the new edge to the graph's InsertEdge.
 */
namespace zaldaNia.Algorithms
{
    using System;

    public class Edge : GraphObject
	{
        internal Edge OutNext;

        internal Edge InNext;

        internal Edge OutPrev;

        internal Edge InPrev;

        internal Node SourceNode;

        internal Node TargetNode;

        internal int IndexCache;

        internal Graph OwningGraph;

        protected internal Edge(Graph graph, Node source, Edge sourceReference, Node target, Edge targetReference, GraphElementInsertion sourceInsertion, GraphElementInsertion targetInsertion)
		{
			graph.InsertEdge(this, source, sourceReference, target, targetReference, (Int32)sourceInsertion, (Int32)targetInsertion);
		}

		public virtual Edge CreateCopy(Graph graph, Node source, Node target)
		{
			return new Edge(graph, source, null, target, null, GraphElementInsertion.After, GraphElementInsertion.After);
		}

		public Graph Graph
		{
			get { return OwningGraph; }
		}

		/// <summary>
		/// Renumbers all edges of the graph first when the graph flags its edge order as dirty, so
		/// the cached index is read only once it is current.
		/// </summary>
		public Int32 Index
		{
			get
			{
				if (OwningGraph.edgeOrderDirty)
				{
					OwningGraph.RenumberEdges();
				}
				return IndexCache;
			}
		}

		public Node Source
		{
			get { return SourceNode; }
		}

		public Node Target
		{
			get { return TargetNode; }
		}

		/// <summary>
		/// Returns the source for any argument other than the source itself, so a node that is not
		/// an endpoint also gets the source; for a self-loop both branches give the same node.
		/// </summary>
		public Node Opposite(Node node)
		{
			if (SourceNode != node)
			{
				return SourceNode;
			}
			return TargetNode;
		}

		public Boolean SelfLoop
		{
			get { return TargetNode == SourceNode; }
		}

		public override System.String ToString()
		{
			return (Source != null ? Source.ToString() : null) + " -> " + (Target != null ? Target.ToString() : null);
		}

		/// <summary>
		/// Clears all four link fields so the edge can be linked into lists afresh.
		/// </summary>
		protected internal virtual void OnReinsert()
		{
            InPrev = null;
            OutNext = InNext = OutPrev = null;
        }

		public Edge NextOutEdge
		{
			get { return OutNext; }
		}

		public Edge NextInEdge
		{
			get { return InNext; }
		}

		public Edge PrevOutEdge
		{
			get { return OutPrev; }
		}

		public Edge PrevInEdge
		{
			get { return InPrev; }
		}

        internal void Attach(Graph graph, Node source, Node target, Int32 slots)
		{
			AllocateSlots(slots);
			OwningGraph = graph;
			SourceNode = source;
			TargetNode = target;
		}

        internal void AttachGraph(Graph graph)
		{
			OwningGraph = graph;
		}

        internal Boolean IsSource(Node node)
		{
			return SourceNode == node;
		}

        internal Boolean IsTarget(Node node)
		{
			return TargetNode == node;
		}
	}
}
