/*
 * Holds the state for copying a source graph into a target graph. At construction it records id
 * maps and info objects for every source node, edge and label. Later, U and O create target
 * elements, and SE and TE link them back to the originals they came from. LE must set the target
 * graph before U or O run, because both create elements through NE. Info lookups answer null when
 * their map is missing.
 */
namespace A
{
	public class TWE:CWE
	{
		virtual public FZE NE
		{
			get
			{
				return graph;
			}
			
		}
		virtual public PXE PE
		{
			get
			{
				return owner;
			}
			
		}
		private XBE edgeInfos;
		private IEE nodeInfos;
		private VAC nodeLabelInfos;
		private VAC edgeLabelInfos;
		private VAC nodesById;
		private VAC copiedNodes;
		private VAC copiedEdges;
		private VAC edgesById;
		private FZE graph;
		/// <summary>
		/// Maps each created element to the data it was made for; SE reads this back through CE to
		/// follow chains of copies.
		/// </summary>
		private VAC originals;
		private PXE owner;
		
		internal TWE(FZE sourceGraph, PXE owner)
		{
			this.owner = owner;
			originals = new VAC();
			nodeInfos = TJC.L();
			nodeLabelInfos = new VAC();
			nodesById = new VAC();
			copiedNodes = new VAC();
			copiedEdges = new VAC();
			// Node infos take structure.D for each node, and structure.W runs only after the whole
			// node loop. Edge maps are created after that loop.
			OIC structure = new OIC(sourceGraph);
			OBE nodeIds = sourceGraph.RE(PXE.ZT);
			OBE nodeLabelIds = sourceGraph.RE(PXE.DT);
			OBE nodeExtras = sourceGraph.RE(PXE.IT);
			REE nodes = sourceGraph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				System.Object id = nodeIds.Q(node);
				nodesById.D(id, node);
				// The extra data is optional: without a PXE.IT provider, each node's info gets
				// null.
				System.Object extra = nodeExtras != null ? nodeExtras.Q(node) : null;
				IE(node, new PXE.HWE(node, id, structure.D(node), extra, this));
				RQE[] labels = sourceGraph.QC(node);
				for (int i = 0; i < labels.Length; i++)
				{
					IE(labels[i], new PXE.DWE(labels[i], nodeLabelIds.Q(labels[i])));
				}
				
				nodes.G();
			}
			
			structure.W();
			edgeInfos = TJC.R();
			edgeLabelInfos = new VAC();
			edgesById = new VAC();
			OBE edgeIds = sourceGraph.RE(PXE.QT);
			OBE edgeLabelIds = sourceGraph.RE(PXE.MT);
			YBE edges = sourceGraph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				System.Object id = edgeIds.Q(edge);
				edgesById.D(id, edge);
				// Every edge info is built with 0 for its third argument.
				IE(edge, new PXE.JWE(edge, id, 0, this));
				UQE[] labels = sourceGraph.MC(edge);
				for (int i = 0; i < labels.Length; i++)
				{
					IE(labels[i], new PXE.MWE(labels[i], edgeLabelIds.Q(labels[i])));
				}
				
				edges.G();
			}
		}
		
		virtual public ABE U(KSE source, KSE target, System.Object data)
		{
			ABE edge = NE.ZE(source, target);
			// With null data, no link to an original is recorded.
			if (data != null)
			{
				SE(edge, data);
			}
			
			return edge;
		}
		
		virtual public KSE O(System.Object data)
		{
			KSE node = NE.IE();
			if (data != null)
			{
				SE(node, data);
			}
			
			return node;
		}
		
		virtual public void G(RQE label, KSE node)
		{
			if (node.H is VZE)
			{
				// Appends by copying the label array into one that is one slot longer. Nodes whose
				// owner is not a VZE are left unchanged.
				RQE[] oldLabels = ((VZE) node.H).HC(node);
				RQE[] newLabels = new RQE[oldLabels.Length + 1];
				System.Array.Copy(oldLabels, 0, newLabels, 0, oldLabels.Length);
				newLabels[oldLabels.Length] = label;
				((VZE) node.H).EP(node, newLabels);
			}
		}
		
		virtual public void W(UQE label, ABE edge)
		{
			if (edge.H is VZE)
			{
				UQE[] oldLabels = ((VZE) edge.H).HC(edge);
				UQE[] newLabels = new UQE[oldLabels.Length + 1];
				System.Array.Copy(oldLabels, 0, newLabels, 0, oldLabels.Length);
				newLabels[oldLabels.Length] = label;
				((VZE) edge.H).EP(edge, newLabels);
			}
		}
		
		virtual public bool BE(RQE label, KSE node)
		{
			bool result = false;
			if (node.H is VZE)
			{
				// Rebuilds the array without any label equal to label, so duplicates of it are all
				// dropped.
				RQE[] oldLabels = ((VZE) node.H).HC(node);
				MBE kept = new MBE();
				for (int i = 0; i < oldLabels.Length; i++)
				{
					if (oldLabels[i].Equals(label))
					{
						continue;
					}
					
					kept.M(oldLabels[i]);
					result = true;
				}
				
				RQE[] newLabels = new RQE[kept.Count];
				int index = 0;
				JU cursor = kept.JE();
				while (cursor.O)
				{
					newLabels[index] = (RQE) cursor.SE;
					cursor.G();
					++index;
				}
				
				((VZE) node.H).EP(node, newLabels);
			}
			
			return result;
		}
		
		virtual public bool EE(UQE label, ABE edge)
		{
			bool result = false;
			if (edge.H is VZE)
			{
				UQE[] oldLabels = ((VZE) edge.H).HC(edge);
				MBE kept = new MBE();
				for (int i = 0; i < oldLabels.Length; i++)
				{
					if (oldLabels[i].Equals(label))
					{
						continue;
					}
					
					kept.M(oldLabels[i]);
					result = true;
				}
				
				UQE[] newLabels = new UQE[kept.Count];
				int index = 0;
				JU cursor = kept.JE();
				while (cursor.O)
				{
					newLabels[index] = (UQE) cursor.SE;
					cursor.G();
					++index;
				}
				
				((VZE) edge.H).EP(edge, newLabels);
			}
			
			return result;
		}
		
		/// <summary>
		/// Resolves data to its root. If data is neither a known source node id nor a copy with
		/// recorded data, it is looked up in copiedNodes and linked via PXE.S. If it is such a
		/// copy, the call repeats with that copy's data. For example, n1 is made with id "a" and n2
		/// is then made with data n1. CE(n1) is "a", so n2's record becomes "a", and the recursion
		/// stops once VE("a") finds a node.
		/// </summary>
		internal virtual void SE(KSE node, System.Object data)
		{
			originals.D(node, data);
			if (VE(data) == null)
			{
				if (CE(data) == null)
				{
					KSE original = RE(data);
					PXE.S(original, node);
				}
				else
				{
					SE(node, CE(data));
					return ;
				}
			}
		}
		
		/// <summary>
		/// Follows the same chain for edges, using edge ids and copiedEdges.
		/// </summary>
		internal virtual void SE(ABE edge, System.Object data)
		{
			originals.D(edge, data);
			if (AE(data) == null)
			{
				if (CE(data) == null)
				{
					ABE original = KE(data);
					PXE.S(original, edge);
				}
				else
				{
					SE(edge, CE(data));
					return ;
				}
			}
		}
		
		internal virtual System.Object CE(System.Object key)
		{
			return originals.M(key);
		}
		
		internal virtual void LE(FZE targetGraph)
		{
			graph = targetGraph;
		}
		
		internal virtual void TE(KSE node, System.Object data)
		{
			// Records which target node was made for data; RE reads it back.
			copiedNodes.D(data, node);
		}
		
		internal virtual void TE(ABE edge, System.Object data)
		{
			copiedEdges.D(data, edge);
		}
		
		virtual public KSE RE(System.Object data)
		{
			return (KSE) copiedNodes.M(data);
		}
		
		virtual public ABE KE(System.Object data)
		{
			return (ABE) copiedEdges.M(data);
		}
		
		internal virtual System.Object FE(KSE node)
		{
			// A null node gives null; otherwise the method returns the J value of the node's info.
			if (node == null)
			{
				return null;
			}
			
			PWE info = M(node);
			return info.J;
		}
		
		virtual public KSE VE(System.Object id)
		{
			if (id == null)
			{
				return null;
			}
			
			return (KSE) nodesById.M(id);
		}
		
		virtual public ABE AE(System.Object id)
		{
			if (id == null)
			{
				return null;
			}
			
			return (ABE) edgesById.M(id);
		}
		
		virtual public SWE H(UQE label)
		{
			if (edgeLabelInfos != null)
			{
				return (SWE) edgeLabelInfos.M(label);
			}
			
			return null;
		}
		
		virtual public LWE J(RQE label)
		{
			if (nodeLabelInfos != null)
			{
				return (LWE) nodeLabelInfos.M(label);
			}
			
			return null;
		}
		
		/// <summary>
		/// Does nothing when the map is null; the same holds for the other IE overloads.
		/// </summary>
		internal virtual void IE(RQE label, LWE info)
		{
			if (nodeLabelInfos != null)
			{
				nodeLabelInfos.D(label, info);
			}
		}
		
		internal virtual void IE(UQE label, SWE info)
		{
			if (edgeLabelInfos != null)
			{
				edgeLabelInfos.D(label, info);
			}
		}
		
		internal virtual void IE(ABE edge, EWE info)
		{
			if (edgeInfos != null)
			{
				edgeInfos.H(edge, info);
			}
		}
		
		internal virtual void IE(KSE node, PWE info)
		{
			if (nodeInfos != null)
			{
				nodeInfos.H(node, info);
			}
		}
		
		virtual public PWE M(KSE node)
		{
			if (nodeInfos != null)
			{
				return (PWE) nodeInfos.Q(node);
			}
			
			return null;
		}
		
		virtual public EWE D(ABE edge)
		{
			if (edgeInfos != null)
			{
				return (EWE) edgeInfos.Q(edge);
			}
			
			return null;
		}
	}
}
