/*
 * Lays out a graph one component at a time and then reassembles the components. P splits avz into
 * components, each with an anchor node. It restores one component's edges at a time and runs an
 * APS placer on it. It then swaps the anchor's size with the placed box and stores the box in awa.
 * S must follow P. It rotates each component about its anchor toward its neighbours in other
 * components, shifts it by the anchor's offset from the stored box, and hands awa to avz.EC. S
 * then drops the per-component state, so P has to run again before another S.
 */
using System;

namespace A
{

	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal class GJS
	{
		internal FZE avz;

		internal IEE awa;

		internal UBE[] L;

		internal VSE[] T;

		internal KDC R;

		internal bool K;

		internal GJS(FZE graph)
		{
			avz = graph;
		}

		internal virtual void P()
		{
			// awa collects one box per anchor in P; S reads these boxes back and passes awa to
			// avz.EC at the end.
			awa = avz.XS();
			R = new KDC(avz);
			T = PCE.L(avz);
			L = PCE.P((Graph) avz, T);
			APS placer = new APS();
			placer.SPE = 360;
			R.K();
			for (int i = 0; i < L.Length; i++)
			{
				UBE component = L[i];
				// Only this component's edges and their end nodes are put back before the placer
				// runs on avz.
				S(component.DS());
				placer.TK(avz);
				KSE anchor = T[i].GS();
				LY anchorSize = avz.NN(anchor);
				// The anchor takes the box's width and height, while the box is resized to the
				// anchor's former size. S later reverses this swap.
				HY box = avz.DC();
				avz.TN(anchor, box.T, box.L);
				box.RE(MAC.S(anchorSize.HE), MAC.S(anchorSize.UE));
				awa.H(anchor, box);
				// avz.YE is applied to avz.TS until avz.CS holds, before the next component is
				// processed.
				while (!avz.CS)
				{
					avz.YE(avz.TS);
				}
			}
			R.Q();
			for (int j = 0; j < T.Length; j++)
			{
				REE nodes = T[j].OS();
				if (nodes.O)
				{
					nodes.G();
					while (nodes.O)
					{
						R.J(nodes.RE);
						nodes.G();
					}
				}
			}
		}

		internal virtual void S()
		{
			R.Q();
			// Node i of component j gets j + 1, so 0 marks a node that no component lists. Such a
			// node counts as outside every component in the edge test below.
			int[] componentOf = new int[avz.BS];
			for (int i = 0; i < T.Length; i++)
			{
				REE nodes = T[i].OS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					componentOf[node.U] = i + 1;
					nodes.G();
				}
			}
			for (int j = 0; j < T.Length; j++)
			{
				VSE component = T[j];
				KSE anchor = component.GS();
				RY center = avz.WC(anchor);
				HY box = (HY) awa.Q(anchor);
				LY size = avz.NN(anchor);
				// left and top are the anchor's top-left corner after layout; minus the box's S
				// and P they give the shift applied to every member at the end.
				double left = center.T - size.HE / 2;
				double top = center.R - size.UE / 2;
				double offsetX = left - box.S;
				double offsetY = top - box.P;
				avz.TN(anchor, box.T, box.L);
				avz.LN(anchor, 0, 0);
				int componentId = componentOf[anchor.U];
				double directionX = 0;
				double directionY = 0;
				YBE edges = anchor.ME();
				while (edges.O)
				{
					ABE edge = edges.PE;
					KSE opposite = edge.W(anchor);
					if (componentOf[opposite.U] != componentId)
					{
						// Each neighbour outside the component adds a unit vector pointing from it
						// to the anchor. For example, anchor (0,0) and neighbour (3,4) give delta
						// (-3,-4), distance 5 and a contribution of (-0.6,-0.8). A neighbour at
						// the same spot adds nothing.
						double deltaX = center.T - avz.YC(opposite);
						double deltaY = center.R - avz.OC(opposite);
						double distance = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
						if (distance > 0)
						{
							deltaX /= distance;
							deltaY /= distance;
							directionX += deltaX;
							directionY += deltaY;
						}
					}
					edges.G();
				}
				// At least one part must be nonzero; a zero direction
				// leaves the component unrotated.
				if (directionX != 0 || directionY != 0)
				{
					double length = Math.Sqrt(directionX * directionX + directionY * directionY);
					directionX /= length;
					directionY /= length;
					// The normalized sum is used as cosine and sine. Nodes turn about the origin,
					// where the anchor was just placed, before the offset is added.
					S(component.OS(), directionX, directionY);
				}
				REE members = component.OS();
				while (members.O)
				{
					KSE member = members.RE;
					avz.KN(member, offsetX, offsetY);
					members.G();
				}
			}
			// The boxes in awa go back to the graph, and the component arrays and KDC are
			// released.
			avz.EC(awa);
			L = null;
			T = null;
			R = null;
		}

		internal virtual void S(REE nodes, double cos, double sin)
		{
			// The cursor is reset first because callers pass a fresh or already used node cursor.
			// With cos -0.6 and sin -0.8, a node at (1,0) moves to (-0.6,-0.8).
			nodes.BE();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				double x = avz.YC(node);
				double y = avz.OC(node);
				avz.LN(nodes.RE, x * cos - sin * y, x * sin + cos * y);
				nodes.G();
			}
		}

		internal virtual void S(YBE edges)
		{
			edges.BE();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// Missing end nodes are restored before the edge that joins them, and edges
				// already present are skipped.
				if (!avz.PS(edge.O))
				{
					avz.OE(edge.O);
				}
				if (!avz.PS(edge.G))
				{
					avz.OE(edge.G);
				}
				if (!avz.PS(edge))
				{
					avz.OE(edge);
				}
				edges.G();
			}
		}
	}
}
