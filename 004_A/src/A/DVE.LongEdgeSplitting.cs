/*
 * Splits edges that cross layers and joins them back. Splitting puts new nodes on a layer between
 * an edge's ends and replaces the edge with segment edges whose data is built from the original
 * edge. Joining removes such a node and merges the point lists of its edges. ME chooses, for each
 * edge, whether to drop it, wrap it as a one-edge chain, or build a longer chain through V.S and
 * then call I.IE at both chain ends. JE and HE add a layer and send every edge of a neighbouring
 * layer's nodes through SplitEdge. Most creator methods make a node or edge, store a data object
 * for it with K.H or F.H, and sometimes add the node to a layer; later steps read that data back
 * through L.T and L.L.
 */
using System;
using ZTS = A.ZTS;
using RY = A.RY;
using AHE = A.AHE;
using ZDE = A.ZDE;
namespace A
{
	public partial class DVE:NO
	{
		internal sealed partial class WKE:YVE
		{
			/// <summary>
			/// Removes a node that has a single edge on one side and extends the kept edge to where
			/// the node was. When VE is positive, the outgoing AE edge is kept: its start is moved
			/// to nodeData.Q and points are added at the front. Otherwise the incoming IE edge is
			/// kept: its end is moved and points are added at the back. The node leaves its layer
			/// and goes to hl.QE only after its edge has been re-attached.
			/// </summary>
			public ABE QE(KSE node)
			{
				HVE nodeData = L.T(node);
				XVE layer = R.R(nodeData.M);
				ABE edge;
				if (node.VE > 0)
				{
					edge = node.AE;
					hl.HE(edge, nodeData.Q, node.AE.G);
					hl.HN(edge, (RY) LE.M(edge));
					NQE points = hl.ZC(edge);
					JRE style = L.L(edge).Z;
					double half = style.W / 2;
					// With XRE.P, two points offset by half of W are added instead of one, so the
					// kept edge gets two bends near the node rather than a single bend on the
					// node.
					if (style.G.V == XRE.P)
					{
						points.F(0d, 0d);
						points.F(0d, 0d);
						// Shifts the existing points up by two so slots 0 and 1 are free. Example:
						// [a,b] grows to four entries; i=3 takes b and i=2 takes a, giving
						// [_,_,a,b].
						for (int i = points.T() - 1; i >= 2; i--)
						{
							RY point = points.R(i - 2);
							points.K(i, point.S, point.P);
						}
						// The side of the first offset point depends on whether YC(node) is below
						// YN(edge).T: below puts it at plus half a width, otherwise at minus half
						// a width. The second point is half a width past YN(edge).R in both cases.
						if (hl.YC(node) < hl.YN(edge).T)
						{
							points.K(0, hl.YC(node) + half, hl.YN(edge).R);
							points.K(1, hl.YC(node), hl.YN(edge).R + half);
						}
						else
						{
							points.K(0, hl.YC(node) - half, hl.YN(edge).R);
							points.K(1, hl.YC(node), hl.YN(edge).R + half);
						}
					}
					else
					{
						points.F(0d, 0d);
						// Same shift, but by one slot: [a,b] becomes [_,a,b] before slot 0 is set.
						for (int i = points.T() - 1; i >= 1; i--)
						{
							RY point = points.R(i - 1);
							points.K(i, point.S, point.P);
						}
						points.K(0, hl.YC(node), hl.YN(edge).R);
					}
				}
				else
				{
					// At the target end, points are appended with F, so no shifting is needed.
					edge = node.IE;
					hl.HE(edge, node.IE.O, nodeData.Q);
					hl.UN(edge, (RY) TE.M(edge));
					NQE points = hl.ZC(edge);
					JRE style = L.L(edge).Z;
					double half = style.W / 2;
					if (style.G.V == XRE.P)
					{
						if (hl.YC(node) < hl.ON(edge).T)
						{
							points.F(hl.YC(node), hl.ON(edge).R - half);
							points.F(hl.YC(node) + half, hl.ON(edge).R);
						}
						else
						{
							points.F(hl.YC(node), hl.ON(edge).R - half);
							points.F(hl.YC(node) - half, hl.ON(edge).R);
						}
					}
					else
					{
						points.F(hl.YC(node), hl.ON(edge).R);
					}
				}
				layer.F(node);
				hl.QE(node);
				return edge;
			}
			
			/// <summary>
			/// hl.OE runs before WE, so the edge data is built after that call. Self-loops go to
			/// M.P and same-layer edges go to Q.P; both return null.
			/// </summary>
			public UBE ME(ABE edge)
			{
				hl.OE(edge);
				UVE edgeData = WE(edge);
				KSE source = edge.O;
				KSE target = edge.G;
				if (source == target)
				{
					M.P(hl, edge);
					return null;
				}
				
				HVE sourceData = L.T(source);
				HVE targetData = L.T(target);
				// Example: source on layer 2, target on layer 5 gives span 3 and a chain. Source 5
				// and target 2 gives -3, so T.P is called and span becomes 3.
				int span = targetData.M - sourceData.M;
				if (span < 0)
				{
					T.P(hl, L, edge);
					span = -span;
				}
				if (span == 0)
				{
					Q.P(hl, edge);
					return null;
				}
				// Adjacent layers need no new nodes; the chain holds only the edge itself.
				if (span == 1)
				{
					return new UBE(edge);
				}
				
				// I.IE then runs on the layer of the chain's first source and on the layer of its
				// last target.
				UBE chain = V.S(hl, edge, R, L, this, true);
				ABE first = chain.JS();
				KSE firstSource = first.O;
				I.IE(hl, R.R(L.T(firstSource).M), edgeData, this, firstSource, first);
				ABE last = chain.HS();
				KSE lastTarget = last.G;
				I.IE(hl, R.R(L.T(lastTarget).M), edgeData, this, lastTarget, last);
				return chain;
			}
			
			/// <summary>
			/// Passing a null key makes the node data take its key from one end of the edge,
			/// through GE(node, edge).
			/// </summary>
			public KSE DE(XVE layer, ABE edge)
			{
				return DE(layer, edge, (KIE) null);
			}
			
			public KSE DE(XVE layer, ABE edge, KIE key)
			{
				KSE node = hl.IE();
				hl.TN(node, 0.0, 0.0);
				if (key == null)
					GE(node, edge);
				else
					GE(node, edge, key);
				
				layer.I(node);
				return node;
			}
			
			/// <summary>
			/// Before: index must be positive; the new ORE.L layer is filled from layer index-1
			/// going forward. After: index must be below R.V(); the new ORE.T layer is filled from
			/// layer index+2 going backward.
			/// </summary>
			public XVE JE(bool before, int index)
			{
				if (before)
				{
					if (index <= 0)
					{
						throw new System.ArgumentException();
					}
					XVE layer = R.K(ORE.L, index);
					this.SplitLayerEdges(R.R(index - 1), true, layer);
					return layer;
				}
				
				if (index >= R.V())
				{
					throw new System.ArgumentException();
				}
				XVE newLayer = R.K(ORE.T, index);
				this.SplitLayerEdges(R.R(index + 2), false, newLayer);
				return newLayer;
			}
			
			/// <summary>
			/// Same as JE, but the new layer is ORE.P and index is not checked.
			/// </summary>
			public XVE HE(bool before, int index)
			{
				if (before)
				{
					XVE layer = R.K(ORE.P, index);
					this.SplitLayerEdges(R.R(index - 1), true, layer);
					return layer;
				}
				
				XVE newLayer = R.K(ORE.P, index);
				this.SplitLayerEdges(R.R(index + 2), false, newLayer);
				return newLayer;
			}
			
			public void UE(XVE layer, bool forward)
			{
				this.UpdateLayerNodes(layer, forward);
			}
			
			/// <summary>
			/// R.F(layer.Z) runs first, then each node in the layer's list goes to V.S in list
			/// order.
			/// </summary>
			private void UpdateLayerNodes(XVE layer, bool forward)
			{
				R.F(layer.Z);
				QEE cell = layer.Q.LE;
				while (cell != null)
				{
					KSE node = (KSE) cell.K;
					V.S(hl, R, node, L, this);
					cell = cell.T();
				}
			}
			
			/// <summary>
			/// The comparers KE and RE are created on first use and reused on later calls. Each
			/// node is given its comparer (BS or XE) before its edges are read, and the edges are
			/// gathered into an array before any split starts.
			/// </summary>
			private void SplitLayerEdges(XVE layer, bool forward, XVE targetLayer)
			{
				if (!forward)
				{
					if (KE == null)
					{
						KE = new ZTS.VTS(hl, R, this.L);
					}
				}
				else
				{
					if (RE == null)
					{
						RE = new ZTS.ITS(hl, R, this.L);
					}
				}
				QEE cell = layer.Q.LE;
				while (cell != null)
				{
					KSE node = (KSE) cell.K;
					ABE[] edges;
					if (forward)
					{
						node.BS(RE);
						edges = new UBE(node.JE()).YS();
					}
					else
					{
						node.XE(KE);
						edges = new UBE(node.DE()).YS();
					}
					
					for (int i = 0; i < edges.Length; i++)
					{
						this.SplitEdge(edges[i], targetLayer, forward);
					}
					
					cell = cell.T();
				}
			}
			
			/// <summary>
			/// A source node of kind GRE.D takes its key from D.LE of its owner, and GRE.J from
			/// D.TE. Any other kind uses the key it was given.
			/// </summary>
			private KSE CreateDummy(XVE layer, ABE edge, KIE key)
			{
				HVE sourceData = (HVE) K.Q(edge.O);
				if (sourceData.SE == GRE.D)
				{
					return this.DE(layer, edge, D.LE(sourceData.O));
				}
				else if (sourceData.SE == GRE.J)
				{
					return DE(layer, edge, D.TE(sourceData.O));
				}
				else
				{
					return this.DE(layer, edge, key);
				}
			}
			
			/// <summary>
			/// Four cases, chosen by which ends are GRE.P. In the grouped cases the edge object is
			/// kept and re-attached so that one end is the new node, and a TS edge covers the rest.
			/// Those cases return early and never reach hl.ME. In the ungrouped case two new edges
			/// replace the original, and hl.ME(edge) is called on it at the end.
			/// </summary>
			private void SplitEdge(ABE edge, XVE layer, bool forward)
			{
				HVE sourceData = (HVE) K.Q(edge.O);
				HVE targetData = (HVE) K.Q(edge.G);
				
				bool sourceGrouped = sourceData.SE == GRE.P;
				bool targetGrouped = targetData.SE == GRE.P;
				
				if (sourceGrouped && targetGrouped)
				{
					// The key and the new node are built from sourceData.Z, not from this edge.
					KIE key = XTS.S(sourceData.Z, hl, this.L, R);
					KSE dummy = this.CreateDummy(layer, sourceData.Z, key);
					KSE target = edge.G;
					ABE next = edge.NE;
					// With a following edge NE, the re-attachment is placed with reference to NE
					// using EEE.P. Otherwise it uses edge.SE with EEE.S.
					if (next != null)
					{
						hl.HE(edge, edge.O, next, EEE.P, dummy, (ABE) null, EEE.P);
					}
					else
					{
						hl.HE(edge, edge.O, edge.SE, EEE.S, dummy, (ABE) null, EEE.P);
					}
					TS(dummy, target, edge, false, false);
					this.UpdateOrder(dummy);
					return ;
				}
				else if (sourceGrouped)
				{
					KIE key = XTS.S(sourceData.Z, hl, this.L, R);
					KSE dummy = this.CreateDummy(layer, sourceData.Z, key);
					KSE source = edge.O;
					// The edge now starts at the new node, and a TS edge links the old source to
					// it.
					if (edge.PE != null)
					{
						hl.HE(edge, dummy, (ABE) null, EEE.P, edge.G, edge.PE, EEE.P);
					}
					else
					{
						hl.HE(edge, dummy, (ABE) null, EEE.P, edge.G, edge.CE, EEE.S);
					}
					TS(source, dummy, edge, false, false);
					this.UpdateOrder(dummy);
					return ;
				}
				else if (targetGrouped)
				{
					KIE key = XTS.S(targetData.Z, hl, this.L, R);
					KSE dummy = this.CreateDummy(layer, targetData.Z, key);
					KSE target = edge.G;
					ABE next = edge.NE;
					if (next != null)
					{
						hl.HE(edge, edge.O, next, EEE.P, dummy, (ABE) null, EEE.P);
					}
					else
					{
						hl.HE(edge, edge.O, edge.SE, EEE.S, dummy, (ABE) null, EEE.P);
					}
					TS(dummy, target, edge, false, false);
					this.UpdateOrder(dummy);
					return ;
				}
				else
				{
					UVE edgeData = (UVE) F.Q(edge);
					// For URE.F, the new node comes from ES. That method does not add the node to
					// a layer, so it is added here, and it is linked with two plain PS edges.
					if (edgeData.BE == URE.F)
					{
						KSE dummy = ES(sourceData.O, layer, (sbyte) sourceData.SE);
						layer.I(dummy);
						PS(edge.O, dummy);
						PS(dummy, edge.G);
					}
					else
					{
						// The first segment gets the original start data and the last segment gets
						// the end data. The HE call re-attaches the first segment with reference
						// to the original edge before the second segment is made.
						KIE key = XTS.S(edge, hl, this.L, R);
						KSE dummy = this.CreateDummy(layer, edge, key);
						ABE first = TS(edge.O, dummy, edge, true, false);
						hl.HE(first, first.O, edge, EEE.P, first.G, (ABE) null, EEE.S);
						TS(dummy, edge.G, edge, false, true);
						this.UpdateOrder(dummy);
					}
				}
				hl.ME(edge);
			}
			
			/// <summary>
			/// Returns without doing anything if the node has no FE, if its source has no data, or
			/// if its own data is not OKE.
			/// </summary>
			private void UpdateOrder(KSE node)
			{
				if (node.FE == 0)
					return;
				HVE sourceData = L.T(node.IE.O);
				if (sourceData == null)
					return;
				object nodeData = L.T(node);
				if (!(nodeData is DVE.OKE))
					return;
				KIE key = sourceData.V;
				if (key == null)
				{
					((DVE.OKE) nodeData).T(key);
				}
			}
			
			/// <summary>
			/// Both YE and OE always throw NotSupportedException.
			/// </summary>
			public UVE YE(ABE edge)
			{
				throw new System.NotSupportedException();
			}
			
			public UVE OE(ABE edge)
			{
				throw new System.NotSupportedException();
			}
			
			/// <summary>
			/// The key comes from the source end when edgeData.EE is set, and from the target end
			/// otherwise.
			/// </summary>
			public HVE GE(KSE node, ABE edge)
			{
				UVE edgeData = L.L(edge);
				KSE end;
				if (edgeData.EE)
					end = edge.O;
				else
					end = edge.G;
				KIE key = L.T(end).V;
				return GE(node, edge, key);
			}
			
			public HVE GE(KSE node, ABE edge, KIE key)
			{
				HVE nodeData = new DVE.FFE(node, edge, key);
				K.H(node, nodeData);
				return nodeData;
			}
			
			/// <summary>
			/// Up to six optional per-edge values are read, each only if its lookup exists. Group
			/// values are wrapped in a new IES. If the GIC.L flags mark an end node, that end's
			/// groups and value are dropped.
			/// </summary>
			public UVE WE(ABE edge)
			{
				RHE sourceLabel = null;
				RHE targetLabel = null;
				DES sourceGroups = null;
				DES targetGroups = null;
				object sourceValue = null;
				object targetValue = null;
				UVE edgeData = null;
				JRE style = null;
				
				if (J != null)
				{
					sourceLabel = (RHE) J.Q(edge);
				}
				if (H != null)
				{
					targetLabel = (RHE) H.Q(edge);
				}
				if (U != null)
				{
					sourceGroups = PAC.S(U.Q(edge));
					if (sourceGroups != null)
					{
						sourceGroups = new IES(sourceGroups);
					}
				}
				if (O != null)
				{
					targetGroups = PAC.S(O.Q(edge));
					if (targetGroups != null)
					{
						targetGroups = new IES(targetGroups);
					}
				}
				if (G != null)
				{
					sourceValue = G.Q(edge);
				}
				if (W != null)
				{
					targetValue = W.Q(edge);
				}
				
				OBE nodeFlags = hl.RE(GIC.L);
				if (nodeFlags != null)
				{
					if (nodeFlags.M(edge.O))
					{
						sourceGroups = null;
						sourceValue = null;
					}
					if (nodeFlags.M(edge.G))
					{
						targetGroups = null;
						targetValue = null;
					}
				}
				
				if (BE != null)
				{
					object value = BE.Q(edge);
					if (value is JRE)
					{
						style = (JRE) value;
					}
				}
				
				// Chooses the data type. Labels or groups present, with any value present, gives
				// BVE; labels or groups with no value gives WFE. Only values gives XFE, and
				// nothing gives GFE. Example: a target value alone gives XFE.
				if (sourceLabel != null || targetLabel != null || sourceGroups != null || targetGroups != null)
				{
					if (sourceValue != null || targetValue != null)
					{
						edgeData = new DVE.BVE(edge, style, sourceValue, targetValue, sourceLabel, sourceGroups, targetLabel, targetGroups);
					}
					else
					{
						edgeData = new DVE.WFE(edge, style, sourceLabel, sourceGroups, targetLabel, targetGroups, sourceValue, targetValue);
					}
				}
				else if (sourceValue != null || targetValue != null)
				{
					edgeData = new DVE.XFE(style, sourceValue, targetValue);
				}
				else
				{
					edgeData = new DVE.GFE(style);
				}
				
				F.H(edge, edgeData);
				return edgeData;
			}
			
			/// <summary>
			/// Each lookup counts only if the stored value has the expected type; values of any
			/// other type are treated as absent.
			/// </summary>
			public HVE XE(KSE node)
			{
				RAE nodeLabel = null;
				if (EE != null)
				{
					object value = EE.Q(node);
					if (value is RAE)
					{
						nodeLabel = (RAE) value;
					}
				}
				
				KIE key = null;
				if (SE != null)
				{
					object value = SE.Q(node);
					if (value is KIE)
					{
						key = (KIE) value;
					}
				}
				
				DVE.UKE group = null;
				if (CE != null)
				{
					object value = CE.Q(node);
					if (value is DVE.UKE)
					{
						group = (DVE.UKE) value;
					}
				}
				
				HVE nodeData = new DVE.CFE(nodeLabel, key, group);
				K.H(node, nodeData);
				return nodeData;
			}
			
			/// <summary>
			/// Stores YFE data only; the node is not added to any layer here.
			/// </summary>
			public HVE S(KSE node, double x, double y, ABE[] edges)
			{
				HVE nodeData = new DVE.YFE(x, y, edges, null);
				K.H(node, nodeData);
				return nodeData;
			}
			
			/// <summary>
			/// BS stores NFE data, while the three-argument S stores LFE data, through P.
			/// </summary>
			public HVE BS(KSE node, KSE owner, ABE edge)
			{
				return this.S(node, owner, edge, (KIE) null);
			}
			
			public HVE S(KSE node, KSE owner, ABE edge, KIE key)
			{
				HVE nodeData = new DVE.NFE(owner, edge, key);
				K.H(node, nodeData);
				return nodeData;
			}
			
			public HVE S(KSE node, KSE owner, ABE edge)
			{
				return this.P(node, owner, edge, (KIE) null);
			}
			
			public HVE P(KSE node, KSE owner, ABE edge, KIE key)
			{
				HVE nodeData = new DVE.LFE(owner, edge, key);
				K.H(node, nodeData);
				return nodeData;
			}
			
			/// <summary>
			/// The key comes from the end opposite the stored end: edge.G for TFE and edge.O for
			/// RFE.
			/// </summary>
			public HVE S(bool atSource, KSE node, ABE edge, KSE end, ABE newEdge)
			{
				HVE nodeData;
				if (atSource)
					nodeData = new DVE.TFE(edge, newEdge, end, this.L.T(edge.G).V);
				else
					nodeData = new DVE.RFE(edge, newEdge, end, this.L.T(edge.O).V);
				K.H(node, nodeData);
				return nodeData;
			}
			
			/// <summary>
			/// Unlike most creators, this sets TN to 1.0 and adds no layer. Type 13 takes its key
			/// from D.TE and type 12 from D.LE; any other type leaves the key null. The node is
			/// registered with D.XS(owner).
			/// </summary>
			public KSE ES(KSE owner, XVE layer, sbyte type)
			{
				KSE node = hl.IE();
				hl.TN(node, 1.0, 1.0);
				KIE key = null;
				switch (type)
				{
					case 13:
						key = D.TE(owner);
						break;
					case 12:
						key = D.LE(owner);
						break;
				}
				HVE nodeData = new DVE.PFE(key, owner, layer, type);
				K.H(node, nodeData);
				D.XS(owner).P(node);
				return node;
			}
			
			/// <summary>
			/// Uses type 14 with no key, owner or layer.
			/// </summary>
			public KSE SS()
			{
				KSE node = hl.IE();
				hl.TN(node, 1.0, 1.0);
				HVE nodeData = new DVE.SFE(14, null, null, null);
				K.H(node, nodeData);
				return node;
			}
			
			/// <summary>
			/// VFE data is used on ORE.L layers and AFE data elsewhere.
			/// </summary>
			public KSE CS(XVE layer, object value)
			{
				KSE node = hl.IE();
				hl.TN(node, 0.0, 0.0);
				NS(node, value, layer.M == ORE.L);
				layer.I(node);
				return node;
			}
			
			public HVE NS(KSE node, object value, bool first)
			{
				HVE nodeData;
				if (first)
					nodeData = new DVE.VFE(node, value, null);
				else
					nodeData = new DVE.AFE(node, value, null);
				K.H(node, nodeData);
				return nodeData;
			}
			
			public HVE S(KSE node, ABE edge)
			{
				HVE nodeData = new DVE.KFE(edge, L.T(edge.O).V);
				K.H(node, nodeData);
				return nodeData;
			}
			
			public HVE P(KSE node)
			{
				HVE nodeData = new DVE.IFE(node, (HVE) K.Q(node));
				K.H(node, nodeData);
				return nodeData;
			}
			
			/// <summary>
			/// DFE data keeps no link to an original edge.
			/// </summary>
			public ABE PS(KSE source, KSE target)
			{
				ABE edge = hl.ZE(source, target);
				UVE edgeData = new DVE.DFE();
				F.H(edge, edgeData);
				return edge;
			}
			
			/// <summary>
			/// The key starts as the opposite node's key, then is limited to the range from
			/// D.LE(node) to D.TE(node). A missing bound gives a null key, and a missing key takes
			/// the lower bound. Example: with bounds 2 and 5, a key of 7 becomes 5 and a key of 1
			/// becomes 2.
			/// </summary>
			public KSE LS(KSE node, object value, XVE layer, ABE edge)
			{
				KSE opposite = edge.W(node);
				KIE key = null;
				if (K.Q(opposite) is HVE)
				{
					key = ((HVE) K.Q(opposite)).V;
				}
				else if (SE.Q(opposite) is KIE)
				{
					key = (KIE) SE.Q(opposite);
				}
				
				KIE lower = D.LE(node);
				KIE upper = D.TE(node);
				if (lower == null || upper == null)
				{
					key = null;
				}
				else if (key == null)
				{
					key = lower;
				}
				else
				{
					if (lower.CompareTo(key) > 0)
					{
						key = lower;
					}
					if (upper.CompareTo(key) < 0)
					{
						key = upper;
					}
				}
				
				KSE dummy = hl.IE();
				hl.TN(dummy, 0.0, 0.0);
				HVE nodeData = new DVE.BFE(key, node, layer, edge);
				K.H(dummy, nodeData);
				layer.I(dummy);
				return dummy;
			}
			
			/// <summary>
			/// The first segment copies DN of the original and the last copies JN. Middle segments
			/// copy neither.
			/// </summary>
			public ABE TS(KSE source, KSE target, ABE original, bool first, bool last)
			{
				ABE edge = hl.ZE(source, target);
				UVE edgeData;
				UVE originalData = this.L.L(original);
				if (first)
				{
					edgeData = new DVE.QFE(original, originalData);
					hl.HN(edge, hl.DN(original));
				}
				else if (last)
				{
					edgeData = new DVE.JFE(original, originalData);
					hl.UN(edge, hl.JN(original));
				}
				else
				{
					edgeData = new DVE.ZFE(original, originalData);
				}
				F.H(edge, edgeData);
				return edge;
			}
			
			/// <summary>
			/// Like TS, but the copies are swapped: the first segment takes JN, the last takes DN,
			/// and middle data is marked with V(true).
			/// </summary>
			public ABE RS(KSE source, KSE target, ABE original, bool first, bool last)
			{
				ABE edge = hl.ZE(source, target);
				UVE edgeData;
				UVE originalData = this.L.L(original);
				if (first)
				{
					edgeData = new DVE.MFE(original, originalData);
					hl.HN(edge, hl.JN(original));
				}
				else if (last)
				{
					edgeData = new DVE.HFE(original, originalData);
					hl.UN(edge, hl.DN(original));
				}
				else
				{
					DVE.ZFE middleData = new DVE.ZFE(original, originalData);
					middleData.V(true);
					edgeData = middleData;
				}
				F.H(edge, edgeData);
				return edge;
			}
			
			public ABE KS(KSE source, KSE target, ABE original)
			{
				ABE edge = hl.ZE(source, target);
				hl.HN(edge, hl.JN(original));
				hl.UN(edge, hl.DN(original));
				UVE originalData = this.L.L(original);
				UVE edgeData = new DVE.OFE(original, originalData);
				F.H(edge, edgeData);
				return edge;
			}
			
			/// <summary>
			/// Takes the U values of both end nodes. When original is null, the style is null.
			/// </summary>
			public ABE FS(KSE source, KSE target, ABE original)
			{
				ABE edge = hl.ZE(source, target);
				HVE sourceData = (HVE) K.Q(source);
				HVE targetData = (HVE) K.Q(target);
				object sourceValue = sourceData.U;
				object targetValue = targetData.U;
				JRE style;
				if (original == null)
					style = null;
				else
					style = this.L.L(original).Z;
				UVE edgeData = new DVE.UFE(sourceValue, targetValue, original, style);
				F.H(edge, edgeData);
				return edge;
			}
			
			/// <summary>
			/// The data of both end nodes must be OKE, or the cast throws. The layer is chosen from
			/// the target's M.
			/// </summary>
			public void VS(ABE edge)
			{
				DVE.OKE nodeData = (DVE.OKE) K.Q(edge.O);
				nodeData.K(edge);
				nodeData = (DVE.OKE) K.Q(edge.G);
				nodeData.K(edge);
				R.R(nodeData.M).H(edge);
			}
			
			/// <summary>
			/// Cuts off one end of the edge. The new short edge takes over that end's point, the
			/// edge's own point there is reset to RY.L, and the edge is re-attached to the new
			/// node.
			/// </summary>
			public ABE AS(XVE layer, ABE edge, KSE node)
			{
				bool atSource = edge.O == node;
				KSE dummy = hl.IE();
				hl.TN(dummy, 0.0, 0.0);
				ABE newEdge;
				UVE edgeData;
				if (atSource)
				{
					newEdge = hl.ZE(node, dummy);
					hl.HN(newEdge, hl.DN(edge));
					hl.HN(edge, A.RY.L);
					hl.HE(edge, dummy, edge.G);
					edgeData = new DVE.QFE(edge, this.L.L(edge));
				}
				else
				{
					newEdge = hl.ZE(dummy, node);
					hl.UN(newEdge, hl.JN(edge));
					hl.UN(edge, A.RY.L);
					hl.HE(edge, edge.O, dummy);
					edgeData = new DVE.JFE(edge, this.L.L(edge));
				}
				F.H(newEdge, edgeData);
				this.S(atSource, dummy, edge, node, newEdge);
				layer.I(dummy);
				return newEdge;
			}
			
			/// <summary>
			/// The edge counts as reversed when the source of its original edge is this edge's
			/// target. In that case its points and end point go in front of the target's AE points.
			/// Otherwise its start point and points are appended to the source's IE points. The
			/// merged-into edge is re-attached and returned.
			/// </summary>
			public ABE IS(ABE edge)
			{
				NQE points = hl.ZC(edge);
				UVE edgeData = L.L(edge);
				bool reversed = edgeData.Q.O == edge.G;
				if (reversed)
				{
					KSE target = edge.G;
					KSE source = edge.O;
					NQE nextPoints = hl.ZC(target.AE);
					RY end = hl.ON(edge);
					points.F(end.S, end.P);
					hl.HN(target.AE, hl.DN(edge));
					for (int i = 0; i < points.T(); i++)
					{
						nextPoints.F(0d, 0d);
					}
					// Example: points [p,q,e] and next [a,b] padded to five entries; i=4 takes b
					// and i=3 takes a, then slots 0 to 2 get p, q and e, giving [p,q,e,a,b].
					for (int i = nextPoints.T() - 1; i >= points.T(); i--)
					{
						RY point = nextPoints.R(i - points.T());
						nextPoints.K(i, point.S, point.P);
					}
					for (int i = 0; i < points.T(); i++)
					{
						RY point = points.R(i);
						nextPoints.K(i, point.S, point.P);
					}
					edge = target.AE;
					hl.HE(edge, source, target.AE.G);
					hl.QE(target);
				}
				else
				{
					KSE source = edge.O;
					KSE target = edge.G;
					NQE previousPoints = hl.ZC(source.IE);
					RY start = hl.YN(edge);
					previousPoints.F(start.S, start.P);
					hl.UN(source.IE, hl.JN(edge));
					for (int i = 0; i < points.T(); i++)
					{
						RY point = points.R(i);
						previousPoints.F(point.S, point.P);
					}
					edge = source.IE;
					hl.HE(edge, source.IE.O, target);
					hl.QE(source);
				}
				return edge;
			}
			
			/// <summary>
			/// Labels whose model has LE set go to the second edge; all others go to the first.
			/// Data for both halves is read from the edge before hl.ME(edge) runs last.
			/// </summary>
			public KSE ZS(XVE layer, ABE edge)
			{
				KSE dummy = hl.IE();
				hl.TN(dummy, 0.0, 0.0);
				IES sourceLabels = new IES();
				IES targetLabels = new IES();
				if (PE != null)
				{
					ZDE[] labels = (ZDE[]) PE.Q(edge);
					if (labels != null)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							ZDE label = labels[i];
							AHE labelModel = label.Q;
							
							if (labelModel.LE)
							{
								targetLabels.M(label);
							}
							else
							{
								sourceLabels.M(label);
							}
						}
					}
				}
				ABE first = hl.ZE(edge.O, dummy);
				hl.HN(first, hl.DN(edge));
				
				UVE edgeData = new DVE.QFE(edge, this.L.L(edge));
				if (NE != null)
				{
					NE.H(first, sourceLabels.GE(new ZDE[sourceLabels.get_Count()]));
				}
				F.H(first, edgeData);
				
				ABE second = hl.ZE(dummy, edge.G);
				hl.UN(second, hl.JN(edge));
				
				edgeData = new DVE.JFE(edge, this.L.L(edge));
				if (NE != null)
				{
					NE.H(second, targetLabels.GE(new ZDE[targetLabels.get_Count()]));
				}
				F.H(second, edgeData);
				this.S(dummy, edge);
				layer.I(dummy);
				hl.ME(edge);
				return dummy;
			}
			
			/// <summary>
			/// Undoes a split. The original edge's points are cleared and rebuilt as the IE points,
			/// then the node's centre, then the AE points. The start point comes from IE and the
			/// end point from AE. An end with a null H is first set up through DE and LN from the
			/// neighbouring node's centre.
			/// </summary>
			public ABE QS(KSE node)
			{
				HVE nodeData = L.T(node);
				ABE original = nodeData.Z;
				if (original.O.H == null)
				{
					hl.DE(original.O);
					hl.LN(original.O, hl.WC(node.IE.O));
				}
				if (original.G.H == null)
				{
					hl.DE(original.G);
					hl.LN(original.G, hl.WC(node.AE.G));
				}
				hl.JE(original);
				NQE points = hl.ZC(original);
				points.V();
				ABE edge = node.IE;
				hl.HN(original, hl.DN(edge));
				NQE edgePoints = hl.ZC(edge);
				for (int i = 0; i < edgePoints.T(); i++)
				{
					RY point = edgePoints.R(i);
					points.F(point.S, point.P);
				}
				RY center = hl.WC(node);
				points.F(center.S, center.P);
				edge = node.AE;
				edgePoints = hl.ZC(edge);
				for (int i = 0; i < edgePoints.T(); i++)
				{
					RY point = edgePoints.R(i);
					points.F(point.S, point.P);
				}
				hl.UN(original, hl.JN(edge));
				hl.QE(node);
				return original;
			}
			
			/// <summary>
			/// GKE data replaces its own label through I. Any other type prints a warning, then
			/// builds BVE from the old data, or WFE when there is no data, using the BE style if it
			/// is a JRE and a new JRE otherwise.
			/// </summary>
			public UVE MS(ABE edge, bool atSource, RHE label)
			{
				UVE edgeData = (UVE) F.Q(edge);
				
				if (edgeData is DVE.GKE)
				{
					edgeData = ((DVE.GKE) (object) edgeData).I(atSource, label);
				}
				else
				{
					System.Console.Error.WriteLine("warning : unidentified edge type " + edgeData + " for " + edge);
					if (edgeData != null)
					{
						edgeData = new DVE.BVE(edge, edgeData.Z, edgeData.U, edgeData.W, atSource ? label : edgeData.J, edgeData.H, atSource ? edgeData.O : label, edgeData.G);
					}
					else if (BE != null && BE.Q(edge) is JRE)
					{
						edgeData = new DVE.WFE(edge, (JRE) BE.Q(edge), atSource ? label : null, (DES) null, atSource ? null : label, (DES) null);
					}
					else
					{
						edgeData = new DVE.WFE(edge, new JRE(), atSource ? label : null, (DES) null, atSource ? null : label, (DES) null);
					}
				}
				F.H(edge, edgeData);
				return edgeData;
			}
			
			/// <summary>
			/// Keeps the style, labels and groups and replaces only the two values. The old data
			/// must already be present.
			/// </summary>
			public UVE DS(ABE edge, object sourceValue, object targetValue)
			{
				UVE oldData = (UVE) F.Q(edge);
				UVE edgeData = new DVE.BVE(edge, oldData.Z, sourceValue, targetValue, oldData.J, oldData.H, oldData.O, oldData.G);
				F.H(edge, edgeData);
				return edgeData;
			}
			
			/// <summary>
			/// The node is positioned from L and T and sized from S and P, and the same S and P go
			/// into its YFE data.
			/// </summary>
			public KSE JS(XVE layer, JY.DY bounds, ABE[] edges)
			{
				KSE node = hl.IE();
				hl.TN(node, bounds.L, bounds.T);
				hl.RN(node, bounds.S, bounds.P);
				this.S(node, bounds.S, bounds.P, edges);
				layer.I(node);
				return node;
			}
		}
	}
}
