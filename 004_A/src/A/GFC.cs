/*
 * Wraps another WFC so that placing a subtree root also yields the bounds of a group node. PE lets
 * the inner WFC produce the render data. CalculateBounds then takes each member in nodes except
 * the group node and finds its position relative to the root by walking parent links and summing
 * the ancestors' render data. It grows a box around that position, the member's margins and, if
 * enabled, its node and edge labels. The box, widened by insets and the group's own margins, is
 * written into the render data, and the group node is sized and placed from it; KE and LE only
 * delegate.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	// Decorator that delegates to another WFC and computes the bounds of a
	// group node from the nodes it contains and, optionally, their labels.
	internal class GFC:WFC
	{
		private WFC inner;
		private MY insets;
		private KSE groupNode;
		private VSE nodes;
		private IEE renderDataMap;
		/// <summary>
		/// Maps a node to the root it was placed under; PE stores the group node here, and
		/// CalculateBounds reads it for members whose H is null.
		/// </summary>
		private IEE ownerMap;
		private WFC innermost;
		private bool nodeLabelsIncluded;
		
		private bool edgeLabelsIncluded;
		
		public GFC(WFC inner, KSE groupNode, VSE nodes, IEE renderDataMap, IEE ownerMap, MY insets):this(inner, groupNode, nodes, renderDataMap, ownerMap, insets, false, false)
		{
		}
		
		public GFC(WFC inner, KSE groupNode, VSE nodes, IEE renderDataMap, IEE ownerMap, MY insets, bool nodeLabelsIncluded, bool edgeLabelsIncluded):base()
		{
			this.inner = inner;
			this.groupNode = groupNode;
			this.renderDataMap = renderDataMap;
			this.nodes = nodes;
			this.ownerMap = ownerMap;
			
			// unwrap if inner is a GFC itself
			if (inner is GFC)
			{
				this.innermost = ((GFC) inner).S();
			}
			else
			{
				this.innermost = inner;
			}
			
			// Null insets mean no extra room around the members.
			if (insets == null)
			{
				this.insets = new MY(0.0, 0.0, 0.0, 0.0);
			}
			else
			{
				this.insets = insets;
			}
			
			this.nodeLabelsIncluded = nodeLabelsIncluded;
			this.edgeLabelsIncluded = edgeLabelsIncluded;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public WFC S()
		{
			return innermost;
		}
		
		public virtual void  KE(KSE node, WBE data)
		{
			inner.KE(node, data);
		}
		
		public virtual DUC.MUC PE(OBE nodeMap, OBE edgeMap, FZE graph, KSE root, KUC context)
		{
			DUC.MUC renderData = inner.PE(nodeMap, edgeMap, graph, root, context);
			AY box = this.CalculateBounds(graph, root, renderData);
			
			// Writes the box into the render data before the owner map and the group node's size
			// and location are updated; the location is given relative to the render data's VE and
			// AE.
			renderData.CE(box.KS, box.FS, box.HE, box.UE);
			
			ownerMap.H(groupNode, root);
			graph.TN(groupNode, box.S, box.P);
			graph.RN(groupNode, box.S - renderData.VE, box.P - renderData.AE);

            return renderData;
		}
		
		private AY CalculateBounds(FZE graph, KSE root, DUC.MUC rootData)
		{
			OBE nodeLabels = graph.RE(JDE.P);
			OBE edgeLabels = graph.RE(JDE.S);
			
			double minX = System.Double.MaxValue;
			double maxX = System.Double.MinValue;
			double minY = System.Double.MaxValue;
			double maxY = System.Double.MinValue;
			
			for (REE rEE = nodes.OS(); rEE.O; rEE.G())
			{
				KSE node = rEE.RE;
				if (node == groupNode)
					continue;
				
				RY position;
				// For a member whose H is null, the position comes from its owner's relative
				// position combined with the graph's EN value for the member.
				if (node.H == null)
				{
					KSE owner = (KSE) ownerMap.Q(node);
					RY ownerPosition = this.GetRelativePosition(owner, root, graph, rootData);
					position = RY.V(ownerPosition, graph.EN(node));
				}
				else
				{
					position = this.GetRelativePosition(node, root, graph, rootData);
				}
				
				CJE margins = CJE.Z(graph, node);
				
				minX = System.Math.Min(minX, position.T - margins.T);
				maxX = System.Math.Max(maxX, position.T + graph.SN(node) + margins.T + margins.K);
				minY = System.Math.Min(minY, position.R - margins.L);
				maxY = System.Math.Max(maxY, position.R + graph.CN(node) + margins.L + margins.R);
				
				if (T() && nodeLabels != null)
				{
					ZDE[] labels = (ZDE[]) nodeLabels.Q(node);
					if (labels != null)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							AY labelBox = labels[i].L.U;
							
							// Node label boxes are offsets from the node's center, so the center
							// is computed first.
							double x = position.T + graph.SN(node) * 0.5;
							double y = position.R + graph.CN(node) * 0.5;
							
							minX = System.Math.Min(minX, labelBox.KS + x);
							maxX = System.Math.Max(maxX, labelBox.KS + x + labelBox.HE);
							minY = System.Math.Min(minY, labelBox.FS + y);
							maxY = System.Math.Max(maxY, labelBox.FS + y + labelBox.UE);
						}
					}
				}
				
				if (!(P() && edgeLabels != null))
					continue;
				
				for (YBE yBE = node.JE(); yBE.O; yBE.G())
				{
					ABE edge = yBE.PE;
					// Only edges whose target is also a member count, and their label boxes are
					// offsets from that target's relative position, not its center.
					if (!nodes.Contains(edge.G))
						continue;
					
					ZDE[] labels = (ZDE[]) edgeLabels.Q(edge);
					if (labels == null)
						continue;
					
					for (int i = 0; i < labels.Length; i++)
					{
						AY labelBox = labels[i].L.U;
						RY targetPosition = this.GetRelativePosition(edge.G, root, graph, rootData);
						double x = targetPosition.T;
						double y = targetPosition.R;
						
						minX = System.Math.Min(minX, labelBox.KS + x);
						maxX = System.Math.Max(maxX, labelBox.KS + x + labelBox.HE);
						minY = System.Math.Min(minY, labelBox.FS + y);
						maxY = System.Math.Max(maxY, labelBox.FS + y + labelBox.UE);
					}
				}
			}
			
			CJE newMargins = CJE.Z(graph, groupNode);
			
			// Example: members spanning x 10 to 50, with insets.P and insets.T of 5 and zero group
			// margins, give x 5 and width 50.
			return new AY(minX - insets.P - newMargins.T, minY - insets.S - newMargins.L, maxX - minX + insets.P + insets.T + newMargins.T + newMargins.K, maxY - minY + insets.S + insets.L + newMargins.L + newMargins.R);
		}
		
		private RY GetRelativePosition(KSE node, KSE root, FZE graph, DUC.MUC rootData)
		{
			RY position;
			// The root's own position is its render data's VE and AE.
			if (node == root)
				position = new RY(rootData.VE, rootData.AE);
			else
			{
				double width = 0, height = 0;
				
				// Walks from the node's parent up to the root, which must be reached through IE.O
				// links. Ancestors below the root's child add their L and T, while the root's
				// direct child adds VE minus L and AE minus T. A node whose parent is the root
				// adds nothing.
				KSE current = node.IE.O;
				while (current != root)
				{
					KSE parent = current.IE.O;
					DUC.MUC currentData = this.GetRenderData(current);
					
					if (parent != root)
					{
						width += currentData.L;
						height += currentData.T;
					}
					else
					{
						width += currentData.VE - currentData.L;
						height += currentData.AE - currentData.T;
					}
					
					current = parent;
				}
				
				FQE size = graph.IC(node);
				// The summed offsets are added to the node's own IC coordinates.
				position = new RY(size.R + width, size.K + height);
			}
			return position;
		}
		
		private DUC.MUC GetRenderData(KSE node)
		{
			return (DUC.MUC) renderDataMap.Q(node);
		}
		
		public virtual FHC LE(DUC placer, FZE graph, KSE node)
		{
			return inner.LE(placer, graph, node);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool T()
		{
			return nodeLabelsIncluded;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(bool included)
		{
			nodeLabelsIncluded = included;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool P()
		{
			return edgeLabelsIncluded;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(bool included)
		{
			edgeLabelsIncluded = included;
		}
	}
}
