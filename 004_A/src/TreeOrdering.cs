/*
 * Supplies a GraphProcessor with the graph's nodes, and each node's edges, in the graph's own
 * cursor order without reordering, since Initialize does nothing. Both enumerators return the
 * current element and advance their cursor in the same GetValue call, so IsEnabled has to be
 * checked before each read. Toggle throws NotSupportedException in both, so elements cannot be
 * removed through this ordering.
 */
using System;
using Edge=zaldaNia.Algorithms.Edge;
using Graph=zaldaNia.Algorithms.Graph;
using IEdgeCursor=zaldaNia.Algorithms.IEdgeCursor;
using INodeCursor=zaldaNia.Algorithms.INodeCursor;
using Node=zaldaNia.Algorithms.Node;
#pragma warning disable 809


	internal class TreeOrdering : GraphProcessor
	{

      internal TreeOrdering()
		  {
      }
	

      internal TreeOrdering(Graph graph):base(graph)
		  {
      }
	

      protected override void Initialize()
      {
      }
	

      internal override IToggleable GetNodeElements(Node node)
      {
          return new EdgeCursorEnumerator(node);
	    }
	

      internal override IToggleable GetElements()
      {
          return new NodeCursorEnumerator(this);
      }

      private sealed class EdgeCursorEnumerator : IToggleable
		  {
			internal IEdgeCursor EdgeCursor;

      private readonly Node node;

          public EdgeCursorEnumerator(Node node)
          {
              this.node = node;
              EdgeCursor = node.GetEdgeCursor();
          }

          [System.Runtime.CompilerServices.SpecialName]
          public bool IsEnabled()
        {
          return EdgeCursor.Ok;
        }
	

          /// <summary>
          /// Reading also advances the cursor, so a second call without checking IsEnabled in
          /// between skips an edge.
          /// </summary>
          public object GetValue()
      {
          Edge edge = EdgeCursor.Edge;
        EdgeCursor.Next();
        return edge;
      }
	

          public void Toggle()
      {
        throw new NotSupportedException("You cannot remove an element from a tree ordering!");
      }
	}
		
      private sealed class NodeCursorEnumerator : IToggleable
		  {
        internal INodeCursor NodeCursor;

        private readonly TreeOrdering owner;

        public NodeCursorEnumerator(TreeOrdering owner)
      {
        this.owner = owner;
        // Walks the owner's targetGraph, so the ordering must already have a graph when the
        // enumerator is created.
        NodeCursor = this.owner.targetGraph.GetNodeCursor();
      }
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsEnabled()
		{
			return NodeCursor.Ok;
		}
		
		public object GetValue()
		{
			Node node = NodeCursor.Node;
			NodeCursor.Next();
			return node;
		}
		
		public void Toggle()
		{
        throw new NotSupportedException("You cannot remove an element from a tree ordering!");
		}
	}
	}
