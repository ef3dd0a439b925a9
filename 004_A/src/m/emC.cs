/*
 * Wraps an iW and delegates to it. J first lets the inner transformer compute its result. It then
 * unions the positions and wm sizes of every tip node other than parent, widens that union by
 * nodeOffsets and writes it into the result. Finally it maps parent to v and updates parent in
 * relTopDownTree. innermost skips any chain of nested emC wrappers.
 */
namespace m
{
	/// <remarks>
	/// This transformer wraps another and calculates and adds the outer bounds for those nodes  
	/// which are modified after the inner transformer was applied.
	/// </remarks>
	internal sealed class emC : iW
	{
		private iW inner;
		private Wf nodeOffsets;
		private WC parent;
		private Wp tipNodes;
		private WR nodesToOuterBounds;
		private WR treeNodeMap;
		private iW innermost;

		public emC(iW inner, WC parent, Wp tipNodes, WR nodesToOuterBounds, WR treeNodeKey, Wf nodeOffsets)
		{
			this.inner = inner;

			this.parent = parent;	
			this.nodesToOuterBounds = nodesToOuterBounds;
			this.tipNodes = tipNodes;
			this.treeNodeMap = treeNodeKey;
			
			if (inner is emC)
			{
				this.innermost = ((emC) inner).a();
			}
			else
			{
				this.innermost = inner;
			}
			
			// A null nodeOffsets becomes an all-zero Wf, which leaves the bounds unwidened.
			if (nodeOffsets == null)
			{
				this.nodeOffsets = new Wf(0, 0, 0, 0);
			}
			else
			{
				this.nodeOffsets = nodeOffsets;
			}
		}

		public iW a()
		{
			return innermost;
		}

		public void hu(WC v, Tv anchor)
		{
			inner.hu(v, anchor);
		}

		public Jz.Sz J(WH x, WH y, TK relTopDownTree, WC v, iL egtl)
		{			
			Jz.Sz result = inner.J(x, y, relTopDownTree, v, egtl);
			WL b = CalculateBounds( relTopDownTree, v, result );
			result.i(b.u, b.V, b.L, b.a);
			this.treeNodeMap.U(this.parent, v);
			relTopDownTree.R( this.parent, ((WT) b).J, b.I );
			// e receives the bound's g and H minus the inner result's j and P.
			relTopDownTree.e(this.parent, ( b.g - result.j), (b.H - result.P));
			return result;
		}

		private WL CalculateBounds( TK relTopDownTree, WC c, Jz.Sz subForest )
		{
			WL b = null;

			// At least one tip node must differ from parent. Otherwise b stays null, and the
			// widening step dereferences it.
			WB nodes = tipNodes.r();

			while (nodes.Q)
			{
				WC node = nodes.f;
				if (node != this.parent)
				{
					// collect outer bounds
					ex lo;
					if (node.p == null)
					{
						WC h = (WC) treeNodeMap.U( node );
						ex position = GetPosition(h, c, relTopDownTree, subForest);
						ex row = relTopDownTree.wH(node);
						lo = ex.o(position, row);
					}
					else
					{
						lo = GetPosition(node, c, relTopDownTree, subForest);
					}
					b = this.Union(b, new WL(lo, relTopDownTree.wm(node)));
				}
				nodes.L();
			}

			// add in the offset from within this root's subtree
			b = new WL(b.u - nodeOffsets.a, b.V - nodeOffsets.Y, b.L + nodeOffsets.a + nodeOffsets.n, b.a + nodeOffsets.Y + nodeOffsets.x);

			return b;
		}

		private ex GetPosition(WC v, WC root, TK relTopDownTree, Jz.Sz subForest)
		{
			ex rowCol;
			if (v == root)
			{
				rowCol = new ex(subForest.j, subForest.P);
			}
			else
			{
				double x = 0;
				double y = 0;
				// Walks up from v's m.c until it reaches root, so root must be an ancestor of v
				// and each ancestor needs an entry in nodesToOuterBounds. Ancestors below the top
				// add bam and R, while the one directly under root adds j - bam and P - R. The sum
				// is then added to PW(v).
				WC p = v.m.c;
				while (p != root)
				{
					WC next = p.m.c;
					Jz.Sz forest = GetSubForest(p);
					if (next != root)
					{
						x += forest.bam;
						y += forest.R;
					}
					else
					{
						x += forest.j - forest.bam;
						y += forest.P - forest.R;
					}
					p = next;
				}
					
				DW originalXY = relTopDownTree.PW(v);
				rowCol = new ex(originalXY.q + x, originalXY.C + y);
			}
			
			return rowCol;
		}

		private Jz.Sz GetSubForest(WC v)
		{
			return (Jz.Sz) nodesToOuterBounds.U(v);
		}

		private WL Union(WL a, WL b)
		{
			// find the min and max bounds
			if (a == null)
			{
				return b;
			}
			else if (b == null)
			{
				return a;
			}

			double minx, maxx, miny, maxy;
			minx = eTi.m(a.u, b.u, 'Ĩ', 'Ĕ');
			maxx = eWG.L(a.u + a.L, b.u + b.L, 37, 72);
			miny = eTi.m(a.V, b.V, 'ɗ', 'ɫ');
			maxy = eWG.L(a.V + a.a, b.V + b.a, 636, 529);
			return new WL(minx, miny, maxx - minx, maxy - miny);	
		}

		public iT PL(Jz b, TK c, WC d)
		{
			return this.inner.PL(b, c, d);
		}
	}
}
