using System;
using zaldaNia.jalsaTro.Algorithms;
using Debug = System.Diagnostics.Debug;
namespace A
{
	/// <summary> Assigns layers by a breadth-first search that starts at the nodes marked by the
	/// data provider registered with <see cref="JA"/>. Without marked nodes the search starts at
	/// the nodes without incoming edges of each connected component, or at the first node of a
	/// component that has no such node. Edges that point to a lower layer are reversed.
	/// </summary>
	public class VSR:USR, ISR
	{
		public VSR()
		{
		}
		
		public static readonly System.Object JA = new System.Object();
		
		public virtual int AC(JCR layout, KRR seq, YXR reversedEdges)
		{
			if (layout.SA)
			{
				return 0;
			}
			TAR[] nodes;
			BXR coreNodesDPKey = layout.IR(JA);
			
			// determine start nodes
			TAR startNodes = new TAR();
			if (coreNodesDPKey != null)
			{
				for (IRR nc = layout.CA(); nc.Q; nc.P())
				{
					if (coreNodesDPKey.K(nc.IR))
					{
						startNodes.K((object) nc.IR);
					}
				}
			}
			// Without marked nodes, every node without incoming edges starts the search, and a
			// component with none still gets one start node.
			if (startNodes.P)
			{
				TAR[] components = URR.R((zaldaNia.jalsaTro.Algorithms.Graph) layout);
				for (int i = 0; i < components.Length; i++)
				{
					TAR component = components[i];
					bool hasSource = false;
					for (IRR nc = component.EA(); nc.Q; nc.P())
					{
						if (nc.IR.JR == 0)
						{
							startNodes.K((object) nc.IR);
							hasSource = true;
						}
					}
					if (!hasSource)
					{
						startNodes.K((object) component.HA());
					}
				}
			}

			// init levels for each node
			nodes = FN.R((zaldaNia.jalsaTro.Algorithms.Graph) layout, startNodes, seq);
			// The list holds only edges reversed by this call.
			reversedEdges.Clear();
			for (PXR ec = layout.GA(); ec.Q; ec.P())
			{
				OXR edge = ec.UR;
				// An edge from a higher level to a lower one is reversed so that every edge points
				// downward, and it is recorded so the caller can restore it.
				if (seq.F(edge.Q) > seq.F(edge.P))
				{
					reversedEdges.RR(edge);
					layout.PR(edge);
				}
			}
			return nodes.Length;
		}
		
		public virtual void VC(JCR layout, HTR nodeMap, ETR result)
		{
			(new VOR(this)).VC(layout, nodeMap, result);
		}
	}
}
