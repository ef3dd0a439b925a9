/*
 * Collapses a graph so that each connected component is stood for by its first node, and later
 * expands it back. Collapse lays out each component alone with a balloon layouter, gives the
 * representative the component's size and records the layout's box, then hides every other node.
 * Expand needs a prior Collapse: it moves each component so its laid-out box lands where the
 * representative ended up and turns it toward outside neighbors. It then clears the shared fields.
 */
using System;

namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	/// Lays out each connected component on its own and replaces it by a single node of the component's size.
	/// </summary>
	/// <remarks>
	/// <see cref="Expand"/> restores the components at the positions of their representatives and turns them
	/// toward their neighbors in other components.
	/// </remarks>
	internal sealed class ComponentCollapser
	{
		internal LayoutGraph graph;
		/// <summary>
		/// Keyed by representative: the layout's bounding-box origin with the representative's size
		/// from before Collapse.
		/// </summary>
		internal IDataMap componentBounds;
		internal EdgeList[] componentEdges;
		internal NodeList[] components;
		internal GraphHider hider;

		internal ComponentCollapser(LayoutGraph graph)
		{
			this.graph = graph;
		}

		internal void Collapse()
		{
			componentBounds = graph.CreateNodeMap();
			hider = new GraphHider(graph);
			components = GraphConnectivity.ConnectedComponents(graph);
			componentEdges = GraphConnectivity.GetEdgesOfComponents(graph, components);
			BalloonLayouter layouter = new BalloonLayouter();
			// Both branches set the same 360-degree root wedge.
			if(components.Length == 1 && components[0].Count == graph.NodeCount)
			{
				layouter.PreferredRootWedge = 360;
			}
			else
			{
				layouter.PreferredRootWedge = 360;
			}

			// Starting from an empty graph lets each component be laid out alone.
			hider.HideAll();
			for(int i = 0; i < componentEdges.Length; i++)
			{
				EdgeList edges = componentEdges[i];
				ReInsertEdges(edges.Edges());
				// Nodes without edges are not reinserted by ReInsertEdges, so they are added here.
				for(INodeCursor nc = components[i].Nodes(); nc.Ok; nc.Next())
				{
					if(!graph.Contains(nc.Node))
					{
						graph.ReInsertNode(nc.Node);
					}
				}
				layouter.DoLayout(graph);
				Node representative = components[i].FirstNode();
				YDimension size = graph.GetSize(representative);
				// The box spans only this component, because the graph holds nothing else.
				Rectangle box = graph.GetBoundingBox();
				graph.SetSize(representative, box.Width, box.Height);
				// The width and height are set back to the representative's own size, so Expand
				// can restore it.
				box.SetSize(NumberConverter.ToInt(size.Width), NumberConverter.ToInt(size.Height));
				componentBounds.Set(representative, box);
				// Empties the graph so that the next component is laid out without this one.
				while(!graph.Empty)
				{
					graph.RemoveNode(graph.FirstNode);
				}
			}
			hider.UnhideAll();

			//only the first node of each component stays visible
			for(int i = 0; i < components.Length; i++)
			{
				NodeList component = components[i];
				INodeCursor nc = component.Nodes();
				if(!nc.Ok)
				{
					continue;
				}
				nc.Next();
				for(; nc.Ok; nc.Next())
				{
					hider.Hide(nc.Node);
				}
			}
		}

		internal void Expand()
		{
			hider.UnhideAll();
			// Ids are i + 1, so 0 marks a node that belongs to no component.
			int[] componentIds = new int[graph.NodeCount];
			for(int i = 0; i < components.Length; i++)
			{
				NodeList component = components[i];
				for(INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;
					componentIds[node.Index] = i + 1;
				}
			}

			for(int i = 0; i < components.Length; i++)
			{
				NodeList component = components[i];
				Node representative = component.FirstNode();
				YPoint center = graph.GetCenter(representative);
				Rectangle box = (Rectangle) componentBounds.Get(representative);
				YDimension size = graph.GetSize(representative);
				double left = center.X - size.Width / 2d;
				double top = center.Y - size.Height / 2d;
				double boxX = box.X;
				double boxY = box.Y;
				// The shift moves the laid-out box's corner onto the corner of the
				// representative's current area.
				double dx = left - boxX;
				double dy = top - boxY;
				graph.SetSize(representative, box.Width, box.Height);
				graph.SetCenter(representative, 0d, 0d);
				int componentId = componentIds[representative.Index];

				double directionX = 0d;
				double directionY = 0d;
				// Adds a unit vector from each neighbor in another component toward the
				// representative. With neighbors at (-3, 0) and (0, -4) from the center, it adds
				// (1, 0) and (0, 1); this gives (1, 1), which is normalized to about (0.707,
				// 0.707), a turn of 45 degrees.
				for(IEdgeCursor ec = representative.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					Edge edge = ec.Edge;
					Node opposite = edge.Opposite(representative);
					if(componentIds[opposite.Index] == componentId)
					{
						continue;
					}
					double offsetX = center.X - graph.GetCenterX(opposite);
					double offsetY = center.Y - graph.GetCenterY(opposite);
					double offsetLength = Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
					// A neighbor at the same center has no direction and is skipped, so there is
					// no division by zero.
					if (offsetLength > 0d)
					{
						offsetX /= offsetLength;
						offsetY /= offsetLength;
						directionX += offsetX;
						directionY += offsetY;
					}
				}
				// Only a zero direction leaves the component unrotated.
				if(directionX != 0d || directionY != 0d)
				{
					double length = Math.Sqrt(directionX * directionX + directionY * directionY);
					directionX /= length;
					directionY /= length;
					Rotate(component.Nodes(), directionX, directionY);
				}

				for(INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;
					graph.MoveBy(node, dx, dy);
				}
			}

			graph.DisposeNodeMap(componentBounds);
			componentEdges = null;
			components = null;
			hider = null;
		}

		/// <summary>
		/// Rotates the centers of the given nodes around the origin by the angle with the given cosine and sine.
		/// </summary>
		internal void Rotate(INodeCursor nodes, double cos, double sin)
		{
			// Rewinding lets the same cursor be passed in again.
			nodes.ToFirst();
			for(; nodes.Ok; nodes.Next())
			{
				Node node = nodes.Node;
				double x = graph.GetCenterX(node);
				double y = graph.GetCenterY(node);
				// Standard rotation: x' = x cos - y sin, y' = x sin + y cos.
				graph.SetCenter(nodes.Node, x * cos - sin * y, x * sin + cos * y);
			}
		}

		/// <summary>
		/// Reinserts the given edges together with their end nodes.
		/// </summary>
		internal void ReInsertEdges(IEdgeCursor edges)
		{
			edges.ToFirst();
			for(; edges.Ok; edges.Next())
			{
				Edge edge = edges.Edge;
				if(!graph.Contains(edge.Source))
				{
					graph.ReInsertNode(edge.Source);
				}
				if(!graph.Contains(edge.Target))
				{
					graph.ReInsertNode(edge.Target);
				}
				if(!graph.Contains(edge))
				{
					graph.ReInsertEdge(edge);
				}
			}
		}
	}
}
