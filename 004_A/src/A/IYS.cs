using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary> Calculates the topmost border for a clustered graph. The border is generated
	/// using a shortest path algorithm which runs from an artificial root node to an
	/// artificial bottom node. The clusters lying between the two end nodes are represented
	/// by additional edges whose direction is stored for each edge. </summary>
	internal class IYS : CYS
	{
		public const int baj = 0;
		
		public const int bak = 1;
		
		public const int bal = 2;
		
		public const int bam = 3;
		
		public const int ban = 4;
		
		/// <summary> Keeps the root node. </summary>
		private KSE root;
		
		/// <summary> Keeps the enclosing "bottom" node for the cluster. </summary>
		private KSE bottom;
		
		/// <summary> Keeps the inserted edges. </summary>
		private UBE nodesAsEdges;
		
		private XBE nodeDirections;
		
		/// <summary> Constructor of the <code>ClusterBorder</code>. </summary>
		public IYS(GUS S) : base(S)
		{
			// The map is released in Z, after the inserted edges and both end nodes are removed.
			nodeDirections = azj.BC();
			L();
			this.root = azj.IE();
			// Root and bottom are created once and reused; each run only replaces the edges
			// attached to them.
			this.bottom = azj.IE();
			this.nodesAsEdges = new UBE();
		}
		
		public override void Z()
		{
			// Inserted edges go first, while the nodes they attach to still exist.
			P();
			azj.QE(root);
			azj.QE(bottom);
			azj.SC(nodeDirections);
			base.Z();
		}
		
		/// <summary> Calculates the border between the two given nodes as a shortest path
		/// from the root node to the bottom node. </summary>
		public virtual UBE P(KSE S, KSE P)
		{
			UBE ladderKinks = null;
			// Edges from a previous run are removed first so each shortest path starts from the
			// bare border graph.
			this.P();
			this.S(S, P);
			// GSE.M gives the edge costs of azj; the final true is passed on to GSE.T unchanged.
			ladderKinks = GSE.T(azj, root, bottom, true, GSE.M(azj));
			return ladderKinks;
		}
		
		public virtual double S(KSE S, KSE P, UBE L, UBE T)
		{
			this.P();
			this.S(S, P);
			// Setting a cost to zero makes the path prefer the border pieces of the given edges,
			// so the returned length counts only the rest.
			double[] distances = GSE.M(azj);
			for (YBE bit = L.DS(); bit.O; bit.G())
			{
				ABE n = bit.PE;
				ABE substN = F(n);
				distances[substN.U] = 0;
			}
			ABE[] predecessors = new ABE[azj.XE];
			double result = GSE.T(azj, root, bottom, true, distances, predecessors);
			// The predecessors recorded by GSE.T are turned into the root-to-bottom path and
			// appended to T.
			T.D((DES) GSE.J(root, bottom, predecessors));
			return result;
		}
		
		public virtual double S(ABE S, UBE P)
		{
			UBE linePath = azh.D(S);
			this.P();
			// Same as the overload above, but the zero-cost pieces come from the path of edge S
			// itself, between its own end nodes.
			this.S(S.O, S.G);
			double[] distances = GSE.M(azj);
			for (YBE bit = linePath.DS(); bit.O; bit.G())
			{
				ABE n = bit.PE;
				ABE substN = F(n);
				distances[substN.U] = 0;
			}
			ABE[] predecessors = new ABE[azj.XE];
			double result = GSE.T(azj, root, bottom, true, distances, predecessors);
			P.D((DES) GSE.J(root, bottom, predecessors));
			return result;
		}
		
		/// <summary> Connects the given nodes to the root and bottom nodes and inserts the
		/// edges for the clusters between them and their common ancestor. </summary>
		private void S(KSE S, KSE P)
		{
			for (YBE pit = azh.K(S).DS(); pit.O; pit.G())
			{
				ABE e = pit.PE;
				KSE target = this.S(azh.Z(e));
				ABE normalEdge = azj.ZE(root, target);
				this.S(normalEdge, baj);
				this.P(normalEdge);
			}
			for (YBE pit = azh.K(P).DS(); pit.O; pit.G())
			{
				ABE e = pit.PE;
				KSE source = this.S(azh.Z(e));
				ABE normalEdge = azj.ZE(source, bottom);
				this.S(normalEdge, bak);
				this.P(normalEdge);
			}
			IHS sourceItem = azk.S(S);
			IHS targetItem = azk.S(P);
			IHS common = SOS.L(sourceItem, targetItem);
			// Clusters on the way up from the source side up to, but not including, the common
			// ancestor are crossed in direction bam.
			for (IHS rn = sourceItem.T(); rn != common; rn = rn.T())
			{
				this.S(((BOS) rn).S(), bam);
			}
			// The target side is crossed with ban, so its edges run the opposite way.
			for (IHS rn = targetItem.T(); rn != common; rn = rn.T())
			{
				this.S(((BOS) rn).S(), ban);
			}
		}
		
		public virtual void S(KSE S, int P)
		{
			UBE adjacentEdges = azh.M(S);
			for (YBE pit = adjacentEdges.DS(); pit.O; pit.G())
			{
				ABE e = pit.PE;
				ZSC srcPoint = azh.Z(e);
				KSE src = this.S(srcPoint);
				ABE ee = azh.K(e);
				if (ee.O == S)
				{
					ee = azh.Q(ee);
				}
				ZSC tarPoint = azh.Z(ee);
				KSE tar = this.S(tarPoint);
				// Every direction other than bam builds the edge reversed, from tar to src.
				if (P == bam)
				{
					ABE ae = azj.ZE(src, tar);
					// Each inserted edge remembers the cluster node it crosses, read back through
					// R.
					this.S(ae, S);
					this.S(ae, bam);
					this.P(ae);
				}
				else
				{
					ABE ae = azj.ZE(tar, src);
					this.S(ae, S);
					this.S(ae, ban);
					this.P(ae);
				}
			}
		}
		
		private void  P()
		{
			for (YBE it = nodesAsEdges.DS(); it.O; it.G())
			{
				// An edge may already be gone, for example after the overload taking ZSC removed
				// it, so only edges still in azj are removed.
				if (azj.PS(it.PE))
				{
					azj.ME(it.PE);
				}
			}
			nodesAsEdges.Clear();
		}
		
		private void  P(ABE S)
		{
			nodesAsEdges.M((object) S);
		}
		
		public virtual void S(ZSC S, ZSC[] P)
		{
			KSE origin = this.S(S);
			for (YBE bit = S.S(); bit.O; bit.G())
			{
				ABE n = bit.PE;
				ABE successor = azh.Q(n);
				ABE ss = F(n);
				ABE ps = F(successor);
				if (azj.PS(ss))
				{
					azj.ME(ss);
				}
				if (azj.PS(ps))
				{
					azj.ME(ps);
				}
			}
			azj.QE(origin);
			
			for (int i = 0; i < P.Length; ++i)
			{
				ZSC position = P[i];
				KSE axisNode = azj.IE();
				this.S(position, axisNode);
			}
			
			// One flag per edge of azi, indexed by the edge's U, so a pair is wired only once even
			// when it is met from both ends.
			bool[] edgesDone = new bool[azi.ES];
			for (int k = 0; k < P.Length; k++)
			{
				ZSC alongNode = P[k];
				KSE source = this.S(alongNode);
				for (YBE cit = alongNode.S(); cit.O; cit.G())
				{
					ABE n = cit.PE;
					ABE successor = azh.Q(n);
					ZSC targetPoint = azh.Z(successor);
					KSE target = this.S(targetPoint);
					if (edgesDone[n.U])
					{
						continue;
					}
					ABE ss2 = azj.ZE(source, target);
					this.S(n, ss2);
					edgesDone[n.U] = true;
					// Each pair gets edges in both directions, one mapped to n and one to its
					// successor.
					ABE ps2 = azj.ZE(target, source);
					this.S(successor, ps2);
					edgesDone[successor.U] = true;
				}
			}
		}
		
		/// <summary> Store the direction for an edge of the normalized graph. </summary>
		public virtual void S(ABE S, int P)
		{
			EdgeInfo NodeDirection = this.S(S);
			NodeDirection.Direction = P;
		}
		
		public virtual int T(ABE S)
		{
			// An edge for which K returns a value always reports bal, whatever direction was
			// stored.
			ABE o = K(S);
			if (o != null)
			{
				return bal;
			}
			EdgeInfo NodeDirection = this.S(S);
			return NodeDirection.Direction;
		}
		
		public virtual void S(ABE S, KSE P)
		{
			EdgeInfo NodeDirection = this.S(S);
			NodeDirection.SubNode = P;
		}
		
		public virtual KSE R(ABE S)
		{
			EdgeInfo NodeDirection = this.S(S);
			return NodeDirection.SubNode;
		}
		
		public virtual ABE L(ABE S)
		{
			return K(S);
		}
		
		private EdgeInfo S(ABE S)
		{
			// Infos are created lazily, so an edge never set reads direction 0 (baj) and a null
			// sub node.
			EdgeInfo ret = (EdgeInfo) nodeDirections.Q(S);
			if (ret == null)
			{
				ret = this.S();
				nodeDirections.H(S, ret);
			}
			return ret;
		}
		
		private EdgeInfo S()
		{
			EdgeInfo ret = new EdgeInfo();
			return ret;
		}
		
		/// <summary> Each edge gets a direction. This is not depending on the edge modification, and
		/// not persistent.
		/// </summary>
		private class EdgeInfo
		{
			/// <summary> The direction of the edge. </summary>
			internal int Direction;
			
			/// <summary> The cluster node an inserted edge belongs to. </summary>
			internal KSE SubNode;
		}
	}
}
