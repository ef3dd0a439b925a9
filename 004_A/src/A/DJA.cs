/*
 * Groups the nodes of each layer by the component attached to their data. L must run first. It
 * gathers the components found in all layers, keeps the distinct ones in an array and passes each
 * its slot number. Until L finds at least one component, the layer pass does nothing. The layer
 * pass reorders only those layers whose component indices are out of order, using a per-node-id
 * index table.
 */
using System;
using System.Collections;
namespace A
{
	internal class DJA
	{
		/// <summary>
		/// Set only by L, when at least one component is found; it gates the layer pass.
		/// </summary>
		private bool hasComponents;
		private VKR[] components;
		public DJA()
		{
			hasComponents = false;
			components = null;
		}
		public virtual void R(JCR graph, HTR layers, ETR data)
		{
			if (hasComponents)
			{
				int nodeCount = graph.XA;
				int[] componentIndex = new int[nodeCount];
				IComparer comparer = new DJA.ComponentIndexComparer(componentIndex);
				IRR nodes = graph.CA();
				while (nodes.Q)
				{
					VAR node = nodes.IR;
					VKR component = data.U(node).V;
					// Nodes without a component get -1, and the order check skips them.
					int index = ((component != null) ? component.IR : -1);
					componentIndex[node.Z] = index;
					nodes.P();
				}
				VAR[] buffer = null;
				int layerIndex;
				for (layerIndex = 0; layerIndex < layers.V(); layerIndex++)
				{
					NTR layer = layers.W(layerIndex);
					bool sorted = true;
					int previous = -1;
					GRR checkCell = layer.O.WR;
					while (checkCell != null)
					{
						int id = ((VAR)checkCell.M).Z;
						if (componentIndex[id] < 0)
						{
							checkCell = checkCell.U();
							continue;
						}
						if (componentIndex[id] < previous)
						{
							sorted = false;
							break;
						}
						previous = componentIndex[id];
						checkCell = checkCell.U();
					}
					if (!sorted)
					{
						int current = -1;
						if (buffer == null || buffer.Length < layer.O.Count)
						{
							buffer = new VAR[layer.O.Count];
						}
						int count = 0;
						GRR nodeCell = layer.O.WR;
						while (nodeCell != null)
						{
							VAR node = (VAR)nodeCell.M;
							int id = node.Z;
							int index = componentIndex[id];
							QTR nodeData = data.U(node);
							// Nodes with no component inherit the running value current, so they
							// sort beside the group before them. A node whose AR is EIR.G resets
							// current to its own index instead of keeping the maximum. E.g.
							// indices 2, -1, 0 give the middle node 2.
							if (index >= 0)
							{
								if (nodeData.AR != EIR.G)
								{
									current = System.Math.Max(current, index);
								}
								else
								{
									current = index;
								}
							}
							else
							{
								componentIndex[id] = current;
							}
							buffer[count] = node;
							nodeCell = nodeCell.U();
							count++;
						}
						MWR.T(buffer, 0, count, comparer);
						count = 0;
						GRR writeCell = layer.O.WR;
						while (writeCell != null)
						{
							// Writes the reordered nodes back into the existing cells, so the list
							// keeps its cells and count.
							writeCell.M = buffer[count];
							writeCell = writeCell.U();
							count++;
						}
						layer.G(layer.O);
					}
				}
			}
		}
		public virtual void L(JCR graph, HTR layers, ETR data)
		{
			DXR found = new KRA();
			int layerIndex = 0;
			while (layerIndex < layers.V())
			{
				NTR layer = layers.W(layerIndex);
				GRR cell = layer.O.WR;
				while (cell != null)
				{
					VAR node = (VAR)cell.M;
					QTR nodeData = data.U(node);
					VKR component = nodeData.V;
					if (component != null)
					{
						found.K(component);
					}
					cell = cell.U();
				}
				layerIndex++;
			}
			if (found.Count > 0)
			{
				VKR[] distinct = new VKR[found.Count];
				hasComponents = true;
				MWR.T(found, (IComparer)null);
				int last = 0;
				VKR previous = (VKR)found.UA(0);
				distinct[last] = previous;
				previous.WR(last);
				int i = 1;
				while (i < found.Count)
				{
					VKR component = (VKR)found.UA(i);
					// A component comparing greater than the previous one opens a new slot, and
					// equal ones share it. E.g. a, a, b gives slots 0, 0, 1 and a two-entry array.
					if (component.CompareTo(previous) > 0)
					{
						last++;
						distinct[last] = component;
					}
					component.WR(last);
					previous = component;
					i++;
				}
				components = new VKR[last + 1];
				Array.Copy(distinct, 0, components, 0, components.Length);
			}
		}
		internal virtual VKR R(int index)
		{
			// Returns null for an out-of-range slot or before L has filled the array.
			if (components != null && index >= 0 && index < components.Length)
			{
				return components[index];
			}
			return null;
		}
		private sealed class ComponentIndexComparer : IComparer
		{
			private readonly int[] indices;
			public ComponentIndexComparer(int[] indices)
			{
				this.indices = indices;
			}
			public int Compare(Object o1, Object o2)
			{
				// Orders nodes by the index table entry at each node's Z.
				return MWR.J(indices[((VAR)o1).Z], indices[((VAR)o2).Z]);
			}
		}
	}
}
