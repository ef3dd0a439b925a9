/*
 * Builds and dismantles the helper nodes and edges of a layered graph. Data objects are attached
 * to each node through M.D and to each edge through I.D. Edges that span several layers are split
 * into chains, extra layers are inserted with their crossing edges rerouted through them, and
 * split edges are later merged back together with their path points. Most factory methods share
 * one pattern: get a node or edge from hl, build a DTR data object from the original edge's data,
 * register it, and append new nodes to the given layer.
 */
using System;

namespace A
{
	public partial class DTR : SB
	{
		internal sealed partial class HVR : PTR
		{
			/// <summary>
			/// Folds a node into one of its edges. When node.TR is positive it uses node.OR and
			/// re-ends it at nodeData.O, otherwise node.KR. Points for the node's position are
			/// inserted at the front of the edge's path in the first case and appended in the
			/// second, and then the node goes to layer.I and hl.FR. The returned edge is the one
			/// that was kept.
			/// </summary>
			public OXR FR(VAR node)
			{
				QTR nodeData = S.U(node);
				NTR layer = W.W(nodeData.K);
				OXR edge;
				if (node.TR > 0)
				{
					edge = node.OR;
					hl.YR(edge, nodeData.O, edge.P);
					hl.ZS(edge, (IP)WR.K(edge));
					SGR path = hl.CL(edge);
					ZIR edgeLayout = S.S(edge).T;
					// Offset for the two corner points in the NIR.L case: an edge layout with H =
					// 6 moves them by 3.
					double halfWidth = edgeLayout.H / 2;
					if (edgeLayout.P.V == NIR.L)
					{
						// Makes room at indices 0 and 1 by moving every point up two places,
						// walking from the top down so nothing is overwritten before it is read.
						// Example: [a,b] grows to [a,b,0,0], becomes [a,b,a,b], and then slots 0
						// and 1 are replaced.
						path.I(0d, 0d);
						path.I(0d, 0d);
						for (int i = path.U() - 1; i >= 2; i--)
						{
							IP point = path.W(i - 2);
							path.M(i, point.R, point.L);
						}
						// The first corner is shifted by halfWidth toward the side where
						// YS(edge).U lies, so the corner leans toward the existing end.
						if (hl.PL(node) < hl.YS(edge).U)
						{
							path.M(0, hl.PL(node) + halfWidth, hl.YS(edge).W);
							path.M(1, hl.PL(node), hl.YS(edge).W + halfWidth);
						}
						else
						{
							path.M(0, hl.PL(node) - halfWidth, hl.YS(edge).W);
							path.M(1, hl.PL(node), hl.YS(edge).W + halfWidth);
						}
					}
					else
					{
						// Without NIR.L only one slot is freed, by the same top-down move, and it
						// receives the node's position.
						path.I(0d, 0d);
						for (int i = path.U() - 1; i >= 1; i--)
						{
							IP point = path.W(i - 1);
							path.M(i, point.R, point.L);
						}
						path.M(0, hl.PL(node), hl.YS(edge).W);
					}
				}
				else
				{
					edge = node.KR;
					hl.YR(edge, edge.Q, nodeData.O);
					hl.QS(edge, (IP)MR.K(edge));
					SGR path = hl.CL(edge);
					ZIR edgeLayout = S.S(edge).T;
					double halfWidth = edgeLayout.H / 2;
					if (edgeLayout.P.V == NIR.L)
					{
						// The incoming case mirrors the outgoing one but appends, so no points
						// need to be moved.
						if (hl.PL(node) < hl.PS(edge).U)
						{
							path.I(hl.PL(node), hl.PS(edge).W - halfWidth);
							path.I(hl.PL(node) + halfWidth, hl.PS(edge).W);
						}
						else
						{
							path.I(hl.PL(node), hl.PS(edge).W - halfWidth);
							path.I(hl.PL(node) - halfWidth, hl.PS(edge).W);
						}
					}
					else
					{
						path.I(hl.PL(node), hl.PS(edge).W);
					}
				}
				// Both the layer and hl are updated only after the path is final, because the path
				// is built from hl.PL(node), which reads the node.
				layer.I(node);
				hl.FR(node);
				return edge;
			}

			/// <summary>
			/// Sorts an edge by the layer distance between its ends. A self-loop goes to K.L and a
			/// zero span to O.L, and both return null. A span of one is wrapped alone. Longer spans
			/// become a chain from V.R whose outer end nodes are handed to J.KR.
			/// </summary>
			public YXR DR(OXR edge)
			{
				hl.ER(edge);
				YTR edgeData = NR(edge);
				VAR source = edge.Q;
				VAR target = edge.P;
				if (source == target)
				{
					K.L(hl, edge);
					return null;
				}
				// Example: source in layer 5 and target in layer 2 gives −3. The edge is passed to
				// U.L, and the span continues as 3, so a chain is built.
				int span = S.U(target).K - S.U(source).K;
				if (span < 0)
				{
					U.L(hl, S, edge);
					span = -span;
				}
				if (span == 0)
				{
					O.L(hl, edge);
					return null;
				}
				if (span == 1)
				{
					return new YXR(edge);
				}
				YXR chain = V.R(hl, edge, W, S, this, true);
				OXR first = chain.QA();
				VAR firstSource = first.Q;
				// J.KR runs for both chain ends, each with the layer found from that end node's
				// own K.
				J.KR(hl, W.W(S.U(firstSource).K), edgeData, this, firstSource, first);
				OXR last = chain.YA();
				VAR lastTarget = last.P;
				J.KR(hl, W.W(S.U(lastTarget).K), edgeData, this, lastTarget, last);
				return chain;
			}

			/// <summary>
			/// With a null key, HR takes the key from the data of one end of the edge.
			/// </summary>
			public VAR ZR(NTR layer, OXR edge)
			{
				return ZR(layer, edge, (VKR)null);
			}

			public VAR ZR(NTR layer, OXR edge, VKR key)
			{
				VAR node = hl.KR();
				hl.WS(node, 0d, 0d);
				if (key == null)
				{
					HR(node, edge);
				}
				else
				{
					HR(node, edge, key);
				}
				layer.J(node);
				return node;
			}

			/// <summary>
			/// Inserts a layer next to index and runs every edge leaving the neighboring layer
			/// through it. Above requires index ≥ 1, and below requires index &lt; W.V(); otherwise
			/// ArgumentException is thrown.
			/// </summary>
			public NTR QR(bool above, int index)
			{
				if (above)
				{
					if (index <= 0)
					{
						throw new ArgumentException();
					}
					NTR upperLayer = W.M(BIR.S, index);
					R(W.W(index - 1), true, upperLayer);
					return upperLayer;
				}
				if (index >= W.V())
				{
					throw new ArgumentException();
				}
				NTR lowerLayer = W.M(BIR.U, index);
				R(W.W(index + 2), false, lowerLayer);
				return lowerLayer;
			}

			/// <summary>
			/// Same insertion as QR but with BIR.L and no index checks, so the caller must pass an
			/// index that W.W accepts.
			/// </summary>
			public NTR YR(bool above, int index)
			{
				if (above)
				{
					NTR upperLayer = W.M(BIR.L, index);
					R(W.W(index - 1), true, upperLayer);
					return upperLayer;
				}
				NTR lowerLayer = W.M(BIR.L, index);
				R(W.W(index + 2), false, lowerLayer);
				return lowerLayer;
			}

			public void PR(NTR layer, bool above)
			{
				R(layer, above);
			}

			private void R(NTR layer, bool above)
			{
				W.I(layer.T);
				for (GRR cell = layer.O.WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR)cell.M;
					V.R(hl, W, node, S, this);
				}
			}

			/// <summary>
			/// The IR and VR helpers are created on first use and then reused for every later
			/// layer.
			/// </summary>
			private void R(NTR layer, bool above, NTR newLayer)
			{
				if (above)
				{
					if (IR == null)
					{
						IR = new CMA.KMA(hl, W, S);
					}
					for (GRR cell = layer.O.WR; cell != null; cell = cell.U())
					{
						VAR node = (VAR)cell.M;
						node.RA(IR);
						// The node's edges are copied into an array first, because the loop body
						// re-ends them and hands them to hl.DR.
						OXR[] edges = new YXR(node.QR()).BA();
						for (int i = 0; i < edges.Length; i++)
						{
							R(edges[i], newLayer, above);
						}
					}
					return;
				}
				if (VR == null)
				{
					VR = new CMA.TMA(hl, W, S);
				}
				for (GRR cell = layer.O.WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR)cell.M;
					node.XA(VR);
					OXR[] edges = new YXR(node.ZR()).BA();
					for (int i = 0; i < edges.Length; i++)
					{
						R(edges[i], newLayer, above);
					}
				}
			}

			/// <summary>
			/// For nodes whose source data is EIR.G or EIR.F, the key comes from the origin node
			/// via G.WR or G.MR instead of the caller's key.
			/// </summary>
			private VAR R(NTR layer, OXR edge, VKR key)
			{
				QTR sourceData = (QTR)M.O(edge.Q);
				if (sourceData.AR == EIR.G || sourceData.AR == EIR.F)
				{
					VAR origin = sourceData.Q;
					VKR originKey = sourceData.AR == EIR.G ? G.WR(origin) : G.MR(origin);
					return ZR(layer, edge, originKey);
				}
				return ZR(layer, edge, key);
			}

			/// <summary>
			/// Routes one edge through the new layer. If either end is a label node (EIR.L), a new
			/// node built for the label's edge takes that end's place and IA links it to the
			/// detached end. Otherwise the edge is split at a new node, or, for YIR.I edges,
			/// bridged by an AA node with two WA edges.
			/// </summary>
			private void R(OXR edge, NTR layer, bool above)
			{
				QTR sourceData = (QTR)M.O(edge.Q);
				QTR targetData = (QTR)M.O(edge.P);
				bool sourceIsLabel = sourceData.AR == EIR.L;
				bool targetIsLabel = targetData.AR == EIR.L;
				if (sourceIsLabel && targetIsLabel)
				{
					VKR key = NMA.R(sourceData.T, hl, S, W);
					VAR newNode = R(layer, sourceData.T, key);
					VAR target = edge.P;
					OXR nextEdge = edge.SR;
					// The position given to hl.YR is taken from the next edge (SR) when there is
					// one, and otherwise from edge.AR with RRR.R.
					if (nextEdge != null)
					{
						hl.YR(edge, edge.Q, nextEdge, RRR.L, newNode, (OXR)null, RRR.L);
					}
					else
					{
						hl.YR(edge, edge.Q, edge.AR, RRR.R, newNode, (OXR)null, RRR.L);
					}
					IA(newNode, target, edge, false, false);
					R(newNode);
					return;
				}
				if (sourceIsLabel)
				{
					VKR key = NMA.R(sourceData.T, hl, S, W);
					VAR newNode = R(layer, sourceData.T, key);
					VAR source = edge.Q;
					OXR previousEdge = edge.UR;
					if (previousEdge != null)
					{
						hl.YR(edge, newNode, (OXR)null, RRR.L, edge.P, edge.UR, RRR.L);
					}
					else
					{
						hl.YR(edge, newNode, (OXR)null, RRR.L, edge.P, edge.LR, RRR.R);
					}
					IA(source, newNode, edge, false, false);
					R(newNode);
					return;
				}
				if (targetIsLabel)
				{
					VKR key = NMA.R(targetData.T, hl, S, W);
					VAR newNode = R(layer, targetData.T, key);
					VAR target = edge.P;
					OXR nextEdge = edge.SR;
					if (nextEdge != null)
					{
						hl.YR(edge, edge.Q, nextEdge, RRR.L, newNode, (OXR)null, RRR.L);
					}
					else
					{
						hl.YR(edge, edge.Q, edge.AR, RRR.R, newNode, (OXR)null, RRR.L);
					}
					IA(newNode, target, edge, false, false);
					R(newNode);
					return;
				}
				VAR dummy = null;
				OXR firstPart = null;
				YTR edgeData = (YTR)I.O(edge);
				if (edgeData.XR != YIR.I)
				{
					VKR key = NMA.R(edge, hl, S, W);
					dummy = R(layer, edge, key);
					// The first half is marked atSource and the second atTarget, so each part
					// inherits the port value of its own end only.
					firstPart = IA(edge.Q, dummy, edge, true, false);
					hl.YR(firstPart, firstPart.Q, edge, RRR.L, firstPart.P, (OXR)null, RRR.R);
					IA(dummy, edge.P, edge, false, true);
					R(dummy);
				}
				else
				{
					dummy = AA(sourceData.Q, layer, (sbyte)sourceData.AR);
					layer.J(dummy);
					WA(edge.Q, dummy);
					WA(dummy, edge.P);
				}
				// Runs on both split paths, after the replacement edges exist.
				hl.DR(edge);
			}

			private void R(VAR node)
			{
				if (node.JR == 0)
				{
					return;
				}
				if (S.U(node.KR.Q) == null)
				{
					return;
				}
				if (!(S.U(node) is DTR.BVR))
				{
					return;
				}
				VKR key = S.U(node.KR.Q).V;
				if (key == null)
				{
					((DTR.BVR)S.U(node)).U(key);
				}
			}

			public YTR BR(OXR edge)
			{
				throw new NotSupportedException();
			}

			public YTR ER(OXR edge)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Picks the source end when the edge data's RR is set and the target end otherwise,
			/// and uses that end's key.
			/// </summary>
			public QTR HR(VAR node, OXR edge)
			{
				YTR edgeData = S.S(edge);
				VAR end = edgeData.RR ? edge.Q : edge.P;
				VKR key = S.U(end).V;
				return HR(node, edge, key);
			}

			public QTR HR(VAR node, OXR edge, VKR key)
			{
				QTR nodeData = new DTR.JJR(node, edge, key);
				M.D(node, nodeData);
				return nodeData;
			}

			/// <summary>
			/// Collects optional constraints, candidate lists and groups for both ends, each only
			/// when its source field is non-null. Candidate lists are copied into new KRA objects,
			/// so the stored copies are separate from the originals.
			/// </summary>
			public YTR NR(OXR edge)
			{
				IQR sourceConstraint = null;
				IQR targetConstraint = null;
				DRA sourceCandidates = null;
				DRA targetCandidates = null;
				object sourceGroup = null;
				object targetGroup = null;
				YTR edgeData = null;
				ZIR edgeLayout = null;
				if (F != null)
				{
					sourceConstraint = (IQR)F.O(edge);
				}
				if (D != null)
				{
					targetConstraint = (IQR)D.O(edge);
				}
				if (Z != null)
				{
					sourceCandidates = WOL.R(Z.O(edge));
					if (sourceCandidates != null)
					{
						sourceCandidates = new KRA(sourceCandidates);
					}
				}
				if (Q != null)
				{
					targetCandidates = WOL.R(Q.O(edge));
					if (targetCandidates != null)
					{
						targetCandidates = new KRA(targetCandidates);
					}
				}
				if (P != null)
				{
					sourceGroup = P.O(edge);
				}
				if (H != null)
				{
					targetGroup = H.O(edge);
				}
				// Ends listed in hl.IR(HKL.S) lose their candidates and group but keep their
				// constraint.
				BXR ignoredEnds = hl.IR(HKL.S);
				if (ignoredEnds != null)
				{
					if (ignoredEnds.K(edge.Q))
					{
						sourceCandidates = null;
						sourceGroup = null;
					}
					if (ignoredEnds.K(edge.P))
					{
						targetCandidates = null;
						targetGroup = null;
					}
				}
				if (XR != null)
				{
					object layout = XR.O(edge);
					if (layout is ZIR)
					{
						edgeLayout = (ZIR)layout;
					}
				}
				// Picks the data class: XTR when there are constraints or candidates and also a
				// group, HJR for constraints or candidates only, NJR for groups only, and EJR when
				// there is neither. For example, a source group alone gives NJR.
				if (sourceConstraint != null || targetConstraint != null || sourceCandidates != null || targetCandidates != null)
				{
					if (sourceGroup != null || targetGroup != null)
					{
						edgeData = new DTR.XTR(edge, edgeLayout, sourceGroup, targetGroup, sourceConstraint, sourceCandidates, targetConstraint, targetCandidates);
					}
					else
					{
						edgeData = new DTR.HJR(edge, edgeLayout, sourceConstraint, sourceCandidates, targetConstraint, targetCandidates, sourceGroup, targetGroup);
					}
				}
				else if (sourceGroup != null || targetGroup != null)
				{
					edgeData = new DTR.NJR(edgeLayout, sourceGroup, targetGroup);
				}
				else
				{
					edgeData = new DTR.EJR(edgeLayout);
				}
				I.D(edge, edgeData);
				return edgeData;
			}

			/// <summary>
			/// Each value is kept only if it has the expected type; otherwise null is passed on.
			/// </summary>
			public QTR XA(VAR node)
			{
				IOR layout = null;
				if (RR != null)
				{
					object value = RR.O(node);
					if (value is IOR)
					{
						layout = (IOR)value;
					}
				}
				VKR key = null;
				if (AR != null)
				{
					object value = AR.O(node);
					if (value is VKR)
					{
						key = (VKR)value;
					}
				}
				DTR.YVR group = null;
				if (LR != null)
				{
					object value = LR.O(node);
					if (value is DTR.YVR)
					{
						group = (DTR.YVR)value;
					}
				}
				QTR nodeData = new DTR.LJR(layout, key, group);
				M.D(node, nodeData);
				return nodeData;
			}

			public QTR R(VAR node, double x, double y, OXR[] edges)
			{
				QTR nodeData = new DTR.PJR(x, y, edges, null);
				M.D(node, nodeData);
				return nodeData;
			}

			public QTR RA(VAR node, VAR origin, OXR edge)
			{
				return R(node, origin, edge, (VKR)null);
			}

			public QTR R(VAR node, VAR origin, OXR edge, VKR key)
			{
				QTR nodeData = new DTR.SJR(origin, edge, key);
				M.D(node, nodeData);
				return nodeData;
			}

			public QTR R(VAR node, VAR origin, OXR edge)
			{
				return L(node, origin, edge, (VKR)null);
			}

			public QTR L(VAR node, VAR origin, OXR edge, VKR key)
			{
				QTR nodeData = new DTR.WJR(origin, edge, key);
				M.D(node, nodeData);
				return nodeData;
			}

			public QTR R(bool atSource, VAR node, OXR edge, VAR origin, OXR newEdge)
			{
				QTR nodeData;
				if (atSource)
				{
					nodeData = new DTR.MJR(edge, newEdge, origin, S.U(edge.P).V);
				}
				else
				{
					nodeData = new DTR.IJR(edge, newEdge, origin, S.U(edge.Q).V);
				}
				M.D(node, nodeData);
				return nodeData;
			}

			/// <summary>
			/// Type 13 takes its key from G.MR and type 12 from G.WR, and any other type gets a
			/// null key. The new node is also passed to G.XL(origin).L.
			/// </summary>
			public VAR AA(VAR origin, NTR layer, sbyte type)
			{
				VAR node = hl.KR();
				hl.WS(node, 1d, 1d);
				VKR key = null;
				switch (type)
				{
				case 13:
					key = G.MR(origin);
					break;
				case 12:
					key = G.WR(origin);
					break;
				}
				QTR nodeData = new DTR.UJR(key, origin, layer, type);
				M.D(node, nodeData);
				G.XL(origin).L((object)node);
				return node;
			}

			public VAR LA()
			{
				VAR node = hl.KR();
				hl.WS(node, 1d, 1d);
				QTR nodeData = new DTR.AJR(14, null, null, null);
				M.D(node, nodeData);
				return node;
			}

			/// <summary>
			/// A layer whose K is BIR.S gets TJR data, and any other layer gets OJR.
			/// </summary>
			public VAR SA(NTR layer, object value)
			{
				VAR node = hl.KR();
				hl.WS(node, 0d, 0d);
				UA(node, value, layer.K == BIR.S);
				layer.J(node);
				return node;
			}

			public QTR UA(VAR node, object value, bool upper)
			{
				QTR nodeData;
				if (upper)
				{
					nodeData = new DTR.TJR(node, value, null);
				}
				else
				{
					nodeData = new DTR.OJR(node, value, null);
				}
				M.D(node, nodeData);
				return nodeData;
			}

			public QTR R(VAR node, OXR edge)
			{
				QTR nodeData = new DTR.VJR(edge, S.U(edge.Q).V);
				M.D(node, nodeData);
				return nodeData;
			}

			public QTR L(VAR node)
			{
				QTR nodeData = new DTR.KJR(node, (QTR)M.O(node));
				M.D(node, nodeData);
				return nodeData;
			}

			public OXR WA(VAR source, VAR target)
			{
				OXR edge = hl.GR(source, target);
				YTR edgeData = new DTR.DJR();
				I.D(edge, edgeData);
				return edge;
			}

			/// <summary>
			/// Takes the key from the opposite end's data, or failing that from AR, and clamps it
			/// between G.WR(node) and G.MR(node). If either bound is null, the key is null. If
			/// there is no key, the lower bound is used.
			/// </summary>
			public VAR MA(VAR node, object value, NTR layer, OXR edge)
			{
				VAR opposite = edge.H(node);
				VKR key = null;
				if (M.O(opposite) is QTR)
				{
					key = ((QTR)M.O(opposite)).V;
				}
				else if (AR.O(opposite) is VKR)
				{
					key = (VKR)AR.O(opposite);
				}
				VKR lower = G.WR(node);
				VKR upper = G.MR(node);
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
					// Example: with bounds 2 and 5, a key of 7 becomes 5, a key of 1 becomes 2,
					// and a key of 3 stays 3.
					if (lower.CompareTo(key) > 0)
					{
						key = lower;
					}
					if (upper.CompareTo(key) < 0)
					{
						key = upper;
					}
				}
				VAR newNode = hl.KR();
				hl.WS(newNode, 0d, 0d);
				QTR nodeData = new DTR.XJR(key, node, layer, edge);
				M.D(newNode, nodeData);
				layer.J(newNode);
				return newNode;
			}

			/// <summary>
			/// Copies the original edge's end value onto the same end of the new edge: FS to ZS
			/// when atSource, or DS to QS when atTarget. If both flags are false, CJR data is used
			/// and no end value is copied.
			/// </summary>
			public OXR IA(VAR source, VAR target, OXR edge, bool atSource, bool atTarget)
			{
				OXR newEdge = hl.GR(source, target);
				YTR newData;
				YTR originalData = S.S(edge);
				if (atSource)
				{
					newData = new DTR.GJR(edge, originalData);
					hl.ZS(newEdge, hl.FS(edge));
				}
				else if (atTarget)
				{
					newData = new DTR.ZJR(edge, originalData);
					hl.QS(newEdge, hl.DS(edge));
				}
				else
				{
					newData = new DTR.CJR(edge, originalData);
				}
				I.D(newEdge, newData);
				return newEdge;
			}

			/// <summary>
			/// Reversed counterpart of IA: end values cross over (DS to ZS and FS to QS), and
			/// middle parts get CJR data with V(true).
			/// </summary>
			public OXR VA(VAR source, VAR target, OXR edge, bool atSource, bool atTarget)
			{
				OXR newEdge = hl.GR(source, target);
				YTR newData;
				YTR originalData = S.S(edge);
				if (atSource)
				{
					newData = new DTR.FJR(edge, originalData);
					hl.ZS(newEdge, hl.DS(edge));
				}
				else if (atTarget)
				{
					newData = new DTR.QJR(edge, originalData);
					hl.QS(newEdge, hl.FS(edge));
				}
				else
				{
					DTR.CJR reversedData = new DTR.CJR(edge, originalData);
					reversedData.V(true);
					newData = reversedData;
				}
				I.D(newEdge, newData);
				return newEdge;
			}

			/// <summary>
			/// Carries both end values over crosswise, in the same way VA does.
			/// </summary>
			public OXR JA(VAR source, VAR target, OXR edge)
			{
				OXR newEdge = hl.GR(source, target);
				hl.ZS(newEdge, hl.DS(edge));
				hl.QS(newEdge, hl.FS(edge));
				YTR originalData = S.S(edge);
				YTR newData = new DTR.BJR(edge, originalData);
				I.D(newEdge, newData);
				return newEdge;
			}

			/// <summary>
			/// Groups come from the end nodes' data. A null edge gives null layout, so the edge may
			/// be created with no original.
			/// </summary>
			public OXR TA(VAR source, VAR target, OXR edge)
			{
				OXR newEdge = hl.GR(source, target);
				QTR sourceData = (QTR)M.O(source);
				QTR targetData = (QTR)M.O(target);
				object sourceGroup = sourceData.Z;
				object targetGroup = targetData.Z;
				OXR originalEdge = edge;
				ZIR edgeLayout;
				if (edge == null)
				{
					edgeLayout = null;
				}
				else
				{
					edgeLayout = S.S(edge).T;
				}
				YTR newData = new DTR.YJR(sourceGroup, targetGroup, originalEdge, edgeLayout);
				I.D(newEdge, newData);
				return newEdge;
			}

			/// <summary>
			/// nodeData is reassigned to the target's data, so the layer passed to D is found from
			/// the target end's K.
			/// </summary>
			public void OA(OXR edge)
			{
				DTR.BVR nodeData = (DTR.BVR)M.O(edge.Q);
				nodeData.M(edge);
				nodeData = (DTR.BVR)M.O(edge.P);
				nodeData.M(edge);
				W.W(nodeData.K).D(edge);
			}

			/// <summary>
			/// Puts a new node between node and the rest of the edge. The new edge takes over the
			/// edge's value at that end, and the old edge's value is reset to A.IP.S before it is
			/// re-ended at the new node.
			/// </summary>
			public OXR KA(NTR layer, OXR edge, VAR node)
			{
				bool atSource = edge.Q == node;
				VAR newNode = hl.KR();
				hl.WS(newNode, 0d, 0d);
				OXR newEdge;
				YTR newData;
				if (atSource)
				{
					newEdge = hl.GR(node, newNode);
					hl.ZS(newEdge, hl.FS(edge));
					hl.ZS(edge, A.IP.S);
					hl.YR(edge, newNode, edge.P);
					newData = new DTR.GJR(edge, S.S(edge));
				}
				else
				{
					newEdge = hl.GR(newNode, node);
					hl.QS(newEdge, hl.DS(edge));
					hl.QS(edge, A.IP.S);
					hl.YR(edge, edge.Q, newNode);
					newData = new DTR.ZJR(edge, S.S(edge));
				}
				I.D(newEdge, newData);
				R(atSource, newNode, edge, node, newEdge);
				layer.J(newNode);
				return newEdge;
			}

			/// <summary>
			/// Merges the edge with the node at one of its ends. The node is the target when the
			/// data's original source (O.Q) equals edge.P, and otherwise the source. The edge's
			/// points are joined with that node's other edge, which is kept and returned.
			/// </summary>
			public OXR CA(OXR edge)
			{
				SGR path = hl.CL(edge);
				YTR edgeData = S.S(edge);
				bool reversed = edgeData.O.Q == edge.P;
				if (reversed)
				{
					VAR dummy = edge.P;
					VAR source = edge.Q;
					SGR outPath = hl.CL(dummy.OR);
					IP sourcePoint = hl.PS(edge);
					path.I(sourcePoint.R, sourcePoint.L);
					hl.ZS(dummy.OR, hl.FS(edge));
					// Grows outPath by n = path.U() entries, moves the old points up by n, and
					// copies path into the front. Example: path [a,s] and outPath [x] give
					// [x,0,0], then [x,0,x], then [a,s,x].
					for (int i = 0; i < path.U(); i++)
					{
						outPath.I(0d, 0d);
					}
					for (int i = outPath.U() - 1; i >= path.U(); i--)
					{
						IP point = outPath.W(i - path.U());
						outPath.M(i, point.R, point.L);
					}
					for (int i = 0; i < path.U(); i++)
					{
						IP point = path.W(i);
						outPath.M(i, point.R, point.L);
					}
					edge = dummy.OR;
					hl.YR(edge, source, edge.P);
					hl.FR(dummy);
				}
				else
				{
					VAR dummy = edge.Q;
					VAR target = edge.P;
					SGR inPath = hl.CL(dummy.KR);
					IP targetPoint = hl.YS(edge);
					// In the forward case the edge's end point and then its own points are
					// appended to the incoming edge's path, so no points need to be moved.
					inPath.I(targetPoint.R, targetPoint.L);
					hl.QS(dummy.KR, hl.DS(edge));
					for (int i = 0; i < path.U(); i++)
					{
						IP point = path.W(i);
						inPath.I(point.R, point.L);
					}
					edge = dummy.KR;
					hl.YR(edge, edge.Q, target);
					hl.FR(dummy);
				}
				return edge;
			}

			/// <summary>
			/// Splits the edge at a new node. Port candidates whose OQR.WR is false go to the first
			/// half and the rest to the second; with no UR values, each half gets an empty array.
			/// </summary>
			public VAR GA(NTR layer, OXR edge)
			{
				VAR node = hl.KR();
				hl.WS(node, 0d, 0d);
				KRA sourceCandidates = new KRA();
				KRA targetCandidates = new KRA();
				if (UR != null)
				{
					CDR[] candidates = (CDR[])UR.O(edge);
					if (candidates != null)
					{
						for (int i = 0; i < candidates.Length; i++)
						{
							CDR candidate = candidates[i];
							OQR candidateInfo = candidate.O;
							if (!candidateInfo.WR)
							{
								sourceCandidates.K(candidate);
							}
							else
							{
								targetCandidates.K(candidate);
							}
						}
					}
				}
				OXR firstEdge = hl.GR(edge.Q, node);
				hl.ZS(firstEdge, hl.FS(edge));
				YTR newData = new DTR.GJR(edge, S.S(edge));
				if (SR != null)
				{
					SR.D(firstEdge, sourceCandidates.HR((Array)new CDR[sourceCandidates.Count]));
				}
				I.D(firstEdge, newData);
				OXR secondEdge = hl.GR(node, edge.P);
				hl.QS(secondEdge, hl.DS(edge));
				newData = new DTR.ZJR(edge, S.S(edge));
				if (SR != null)
				{
					SR.D(secondEdge, targetCandidates.HR((Array)new CDR[targetCandidates.Count]));
				}
				I.D(secondEdge, newData);
				R(node, edge);
				layer.J(node);
				hl.DR(edge);
				return node;
			}

			/// <summary>
			/// Reverses a split: points of the incoming part, then the node's center, then points
			/// of the outgoing part are collected into the original edge's path, after path.V().
			/// </summary>
			public OXR FA(VAR node)
			{
				QTR nodeData = S.U(node);
				OXR originalEdge = nodeData.T;
				// An original end with a null D is given the position of the split's corresponding
				// outer node.
				if (originalEdge.Q.D == null)
				{
					hl.ZR(originalEdge.Q);
					hl.US(originalEdge.Q, hl.EL(node.KR.Q));
				}
				if (originalEdge.P.D == null)
				{
					hl.ZR(originalEdge.P);
					hl.US(originalEdge.P, hl.EL(node.OR.P));
				}
				hl.QR(originalEdge);
				SGR path = hl.CL(originalEdge);
				path.V();
				OXR part = node.KR;
				hl.ZS(originalEdge, hl.FS(part));
				SGR partPath = hl.CL(part);
				for (int i = 0; i < partPath.U(); i++)
				{
					IP point = partPath.W(i);
					path.I(point.R, point.L);
				}
				IP center = hl.EL(node);
				path.I(center.R, center.L);
				part = node.OR;
				partPath = hl.CL(part);
				for (int i = 0; i < partPath.U(); i++)
				{
					IP point = partPath.W(i);
					path.I(point.R, point.L);
				}
				hl.QS(originalEdge, hl.DS(part));
				hl.FR(node);
				return originalEdge;
			}

			/// <summary>
			/// EVR data updates itself through J. Any other data triggers a warning on standard
			/// error and is rebuilt as XTR when data exists, or else as HJR with XR's layout or a
			/// new ZIR.
			/// </summary>
			public YTR DA(OXR edge, bool atSource, IQR constraint)
			{
				YTR edgeData = (YTR)I.O(edge);
				if (edgeData is DTR.EVR)
				{
					edgeData = ((DTR.EVR)edgeData).J(atSource, constraint);
				}
				else
				{
					Console.Error.WriteLine("warning : unidentified edge type " + edgeData + " for " + edge);
					if (edgeData != null)
					{
						edgeData = new DTR.XTR(edge, edgeData.T, edgeData.Z, edgeData.H, atSource ? constraint : edgeData.F, edgeData.D, atSource ? edgeData.Q : constraint, edgeData.P);
					}
					else if (XR != null && XR.O(edge) is ZIR)
					{
						edgeData = new DTR.HJR(edge, (ZIR)XR.O(edge), atSource ? constraint : null, (DRA)null, atSource ? null : constraint, (DRA)null);
					}
					else
					{
						edgeData = new DTR.HJR(edge, new ZIR(), atSource ? constraint : null, (DRA)null, atSource ? null : constraint, (DRA)null);
					}
				}
				I.D(edge, edgeData);
				return edgeData;
			}

			/// <summary>
			/// Replaces the edge's data with an XTR that keeps layout, constraints and candidates
			/// but takes the given groups.
			/// </summary>
			public YTR ZA(OXR edge, object sourceGroup, object targetGroup)
			{
				YTR edgeData = (YTR)I.O(edge);
				YTR newData = new DTR.XTR(edge, edgeData.T, sourceGroup, targetGroup, edgeData.F, edgeData.D, edgeData.Q, edgeData.P);
				I.D(edge, newData);
				return newData;
			}

			/// <summary>
			/// The node is sized and placed from bounds, and its PJR data records the same
			/// coordinates together with the edges.
			/// </summary>
			public VAR QA(NTR layer, ZP.DP bounds, OXR[] edges)
			{
				VAR node = hl.KR();
				hl.WS(node, bounds.S, bounds.U);
				hl.MS(node, bounds.R, bounds.L);
				R(node, bounds.R, bounds.L, edges);
				layer.J(node);
				return node;
			}
		}
	}
}
