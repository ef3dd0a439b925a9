/*
 * Supplies the layer structures that nCK.d uses. AEr is an indexed list of AEO layers, and each
 * AEO holds its nodes in order plus its same-layer edges. AET, built on AEU, is the per-node
 * record that layers update through AEq. Adding, reordering or removing nodes in a layer rewrites
 * their layer and position through the provider, so every node placed in a layer needs an AEq
 * entry in AEY's node map. Layer indices are kept lazily: inserts and non-tail removals only set
 * indicesDirty, and reading Index renumbers.
 */
using System;
namespace l
{
	internal sealed partial class nCK
	{
		/// <summary>
		/// Covers setters for layer, position, group node and swim lane, plus adding (aV) and
		/// removing (ay) cells of a node's same-layer edge list.
		/// </summary>
		private interface AEq : VT
		{
			void aa(VQ p0);

			void ag(int p0);

			void aw(DH p0);

			void aX(Xs p0);

			nC aV(Dp p0);

			void ay(nC p0);
		}

		private sealed partial class AEr : gT
		{
			internal sealed partial class AEO : VQ
			{
				/// <summary>
				/// Becomes -1 once the layer is removed. While indicesDirty is set it may be stale,
				/// so it should be read through Index.
				/// </summary>
				internal int index;

				internal sbyte layerType;

				private readonly nCK.AEr owner;

				public void sD()
				{
					// A layer already removed from its owner has index -1 and cannot be removed
					// again.
					if (this.index < 0)
					{
						throw new InvalidOperationException();
					}
					this.owner.il(this.Index);
				}

				public AEO(nCK.AEr b, sbyte c, int e)
				{
					this.owner = b;
					this.x = new DO();
					this.P = new De();
					this.index = e;
					this.layerType = c;
				}

				public void MT(DH b)
				{
					nCK.AEq nodeInfo = (nCK.AEq)this.owner.dataProvider.iR(b);
					nodeInfo.aa(this);
					// The position is the count before Add, so positions are 0-based in insertion
					// order: the third node added gets 2.
					nodeInfo.ag(this.x.i);
					this.x.Add(b);
				}

				public int Index
				{
					get
					{
						if (this.owner.indicesDirty)
						{
							this.owner.Y();
						}
						return this.index;
					}
				}

				/// <summary>
				/// Row is not stored: get returns null and set discards the value.
				/// </summary>
				public MT Row
				{
					get
					{
						return null;
					}
					set
					{
					}
				}

				public DO List
				{
					get
					{
						return this.x;
					}
				}

				public Vy Type
				{
					get
					{
						return (Vy)this.layerType;
					}
				}

				public void Ma(nH b)
				{
					// b must hold exactly as many nodes as the layer. Cells are overwritten in
					// place, and positions are set to 0, 1, 2… in b's order.
					if (b.i != this.x.i)
					{
						throw new ArgumentException();
					}
					nC source = b.E;
					nC target = this.x.E;
					int position = 0;
					while (source != null)
					{
						DH node = (DH)source.I;
						target.I = node;
						nCK.AEq nodeInfo = (nCK.AEq)this.owner.dataProvider.iR(node);
						nodeInfo.ag(position);
						position++;
						source = source.h();
						target = target.h();
					}
				}

				public void Mg(DH b)
				{
					int position = 0;
					for (nC cell = this.x.E; cell != null; cell = cell.h())
					{
						DH node = (DH)cell.I;
						// Nodes after b move down by one, because the position is not advanced for
						// the removed cell.
						if (node != b)
						{
							nCK.AEq nodeInfo = (nCK.AEq)this.owner.dataProvider.iR(node);
							nodeInfo.ag(position);
							position++;
						}
						else
						{
							this.x.m(cell);
						}
					}
				}

				public nH SameLayerEdges
				{
					get
					{
						return this.P;
					}
				}

				public void Mw(Dp b)
				{
					this.P.Add(b);
				}
			}

			internal readonly DX layerList;

			internal readonly ga dataProvider;

			internal bool indicesDirty;

			internal AEr(ga b)
			{
				this.layerList = new DB();
				this.dataProvider = b;
			}

			public gT py()
			{
				return new nCK.AEr(this.dataProvider);
			}

			public VQ iB(int b)
			{
				return (VQ)this.layerList.M(b);
			}

			/// <summary>
			/// c equal to the count appends, and c inside the list inserts and marks later indices
			/// stale. For example, with 3 layers, c = 3 appends, c = 1 inserts and c = 5 throws.
			/// </summary>
			public VQ Dg(Vy b, int c)
			{
				if (this.layerList.i <= c)
				{
					if (this.layerList.i != c)
					{
						throw new IndexOutOfRangeException();
					}
					VQ layer = new nCK.AEr.AEO(this, (sbyte)b, c);
					this.layerList.Add(layer);
					return layer;
				}
				else
				{
					VQ layer = new nCK.AEr.AEO(this, (sbyte)b, c);
					this.layerList.p(c, layer);
					this.indicesDirty = true;
					return layer;
				}
			}

			public void il(int b)
			{
				// Removing the last layer leaves every other index valid, so only removals further
				// in set the flag.
				if (b < this.layerList.i - 1)
				{
					this.indicesDirty = true;
				}
				nCK.AEr.AEO removed = (nCK.AEr.AEO)this.layerList.Remove(b);
				// Marks the removed layer so that a later sD on it throws.
				removed.index = -1;
			}

			public int pV()
			{
				return this.layerList.i;
			}

			/// <summary>
			/// Renumbers every layer to its list position and clears the flag; it does nothing when
			/// the flag is clear.
			/// </summary>
			internal void Y()
			{
				if (this.indicesDirty)
				{
					for (int i = 0; i < this.layerList.i; i++)
					{
						nCK.AEr.AEO layer = (nCK.AEr.AEO)this.layerList.M(i);
						layer.index = i;
					}
					this.indicesDirty = false;
				}
			}
		}

		private abstract class AEU : nCK.AEq
		{
			internal VQ layer;

			internal int position;

			internal readonly aM nodeLayoutDescriptor;

			internal Xs swimLaneDescriptor;

			internal DH groupNode;

			/// <summary>
			/// This is the base default; AET returns its constructor value instead, which falls
			/// back to the same Xi.ST.l when null.
			/// </summary>
			public virtual Xi.ST IncrementalHint
			{
				get
				{
					return Xi.ST.l;
				}
			}

			public abstract Va Type
			{
				get;
			}

			public Xs SwimLaneDescriptor
			{
				get
				{
					return this.swimLaneDescriptor;
				}
			}

			public aM NodeLayoutDescriptor
			{
				get
				{
					return this.nodeLayoutDescriptor;
				}
			}

			/// <summary>
			/// These records have no associated edge or node, so both accessors throw.
			/// </summary>
			public virtual Dp AssociatedEdge
			{
				get
				{
					throw new NotSupportedException();
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public virtual DH AssociatedNode
			{
				get
				{
					throw new NotSupportedException();
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public virtual int Layer
			{
				get
				{
					return this.layer.p;
				}
			}

			public virtual DH ParentGroupNode
			{
				get
				{
					return null;
				}
			}

			public virtual int Position
			{
				get
				{
					return this.position;
				}
			}

			public virtual gT GroupLayers
			{
				get
				{
					return null;
				}
			}

			public virtual object GroupId
			{
				get
				{
					return null;
				}
			}

			public virtual DH GroupNode
			{
				get
				{
					return this.groupNode;
				}
			}

			public virtual nC FirstSameLayerEdgeCell
			{
				get
				{
					return null;
				}
			}

			internal AEU(aM b, Xs c)
			{
				this.nodeLayoutDescriptor = b;
				this.swimLaneDescriptor = c;
			}

			public virtual void aa(VQ b)
			{
				this.layer = b;
			}

			public virtual void ag(int b)
			{
				this.position = b;
			}

			public virtual void aw(DH b)
			{
				this.groupNode = b;
			}

			public virtual nC aV(Dp b)
			{
				throw new NotSupportedException();
			}

			public virtual void ay(nC b)
			{
				throw new NotSupportedException();
			}

			public virtual int sf()
			{
				return 0;
			}

			public virtual nM OX(int b)
			{
				return null;
			}

			public virtual nM pf(int b, pj c)
			{
				throw new NotSupportedException();
			}

			public virtual void aX(Xs b)
			{
				this.swimLaneDescriptor = b;
			}
		}

		private sealed partial class AET : nCK.AEU, nCK.AEq
		{
			internal nM[] borders;

			internal readonly Xi.ST incrementalHint;

			public override Xi.ST IncrementalHint
			{
				get
				{
					return this.incrementalHint;
				}
			}

			public override Va Type
			{
				get
				{
					return Va.d;
				}
			}

			public override nC FirstSameLayerEdgeCell
			{
				get
				{
					if (this.d == null)
					{
						return null;
					}
					return this.d.E;
				}
			}

			internal AET(aM b, Xs c, Xi.ST e) : base(b, c)
			{
				if (e == null)
				{
					e = Xi.ST.l;
				}
				this.incrementalHint = e;
			}

			/// <summary>
			/// The same-layer edge list is created on the first add, and sf reports 0 until then.
			/// </summary>
			public override nC aV(Dp b)
			{
				if (this.d == null)
				{
					this.d = new nH();
				}
				return this.d.U(b);
			}

			public override void ay(nC b)
			{
				this.d.m(b);
			}

			public override int sf()
			{
				if (this.d == null)
				{
					return 0;
				}
				return this.d.i;
			}

			/// <summary>
			/// The border for side b (0 to 3) is built from c.d and c.A on first request and then
			/// cached, so later calls ignore c. Any b outside 0 to 3 throws from the array index.
			/// </summary>
			public override nM pf(int b, pj c)
			{
				if (this.borders == null)
				{
					this.borders = new nM[4];
				}
				if (this.borders[b] == null)
				{
					switch (b)
					{
					case 0:
						this.borders[b] = new nM(0.0, c.d, 0.0);
						break;
					case 1:
						this.borders[b] = new nM(0.0, c.A, c.d);
						break;
					case 2:
						this.borders[b] = new nM(0.0, c.d, c.A);
						break;
					case 3:
						this.borders[b] = new nM(0.0, c.A, 0.0);
						break;
					}
				}
				return this.borders[b];
			}

			/// <summary>
			/// Returns only borders that pf has already built, and null before the first pf call.
			/// </summary>
			public override nM OX(int b)
			{
				if (this.borders == null)
				{
					return null;
				}
				return this.borders[b];
			}
		}

		/// <summary>
		/// Answers the node and edge lookups for the layering steps; nCK.d fills nodeData with one
		/// AET per node and leaves edgeData empty.
		/// </summary>
		private sealed class AEY : ga
		{
			internal DC nodeData;

			internal Ds edgeData;

			public AEY(DC b, Ds c)
			{
				this.nodeData = b;
				this.edgeData = c;
			}

			public Vg ij(Dp b)
			{
				return (Vg)this.edgeData.l(b);
			}

			public VT iR(DH b)
			{
				return (VT)this.nodeData.l(b);
			}
		}
	}
}
