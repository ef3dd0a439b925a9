using System;

namespace A {

public class WII
{
	private WII()
	{
	}
	
	//~ Methods ------------------------------------------------------------------
	
	/// <summary>
	/// Splits the graph into components, hiding each component and its edges
	/// once it has been found. Hidden elements are restored at the end.
	/// </summary>
	public static ZPI[] R(zaldaNia.jalsaTro.Algorithms.Graph R)
	{
		MRI components = new MRI();
		ENV hider = new ENV(R);
		// Each pass hides the nodes found and their edges, so the graph shrinks until R.VP holds.
		while (!R.VP)
		{
			ZPI component = I(R);
			components.W((object) component);
			XII nodes = component.UP();
			while (nodes.U)
			{
				// Each node's edges are hidden while the node itself is still present.
				hider.T(nodes.YI.JI());
				nodes.K();
			}
			hider.T(component);
		}
		// Everything hidden during the loop is restored here.
		hider.Z();
		return (ZPI[]) components.KI((System.Array) new ZPI[components.Count]);
	}
	
	/// <summary>
	/// Collects the nodes of one component, taking nodes from a priority
	/// queue keyed by their degree.
	/// </summary>
	public static ZPI I(zaldaNia.jalsaTro.Algorithms.Graph R)
	{
		ZPI component = new ZPI();
		TJV queue = new TJV(R);
		for (XII nodes = R.HP(); nodes.U; nodes.K())
		{
			EPI node = nodes.YI;
			queue.Z(node, node.AI);
		}
		JII visited = YTV.R(new bool[R.RP]);
		while (!queue.L)
		{
			EPI current = queue.J();
			component.W((object) current);
			visited.F(current, true);
			for (XII neighbors = current.MI(); neighbors.U; neighbors.K())
			{
				EPI neighbor = neighbors.YI;
				if (visited.W(neighbor))
				{
					continue;
				}
				for (XII secondNeighbors = neighbor.MI(); secondNeighbors.U; secondNeighbors.K())
				{
					EPI secondNeighbor = secondNeighbors.YI;
					if (!visited.W(secondNeighbor))
					{
						// An unvisited node two steps away loses 1 from its key for each path
						// through a neighbor about to be dropped.
						queue.T(secondNeighbor, queue.F(secondNeighbor) - 1);
					}
				}
			}
			for (XII neighbors = current.MI(); neighbors.U; neighbors.K())
			{
				EPI neighbor = neighbors.YI;
				if (visited.W(neighbor))
				{
					continue;
				}
				// Neighbors of a taken node leave the queue and are marked visited without joining
				// the result.
				queue.K(neighbor);
				visited.F(neighbor, true);
			}
		}
		return component;
	}
}
}
