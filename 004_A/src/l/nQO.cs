/*
 * Builds the shape of a node and its children by setting the children out in rows by a grid index
 * read from the map under cmc, or 0 for every child when no such map exists. Oj hands a grid
 * comparer to node.G, then in a first pass chains each child's shape into its row, and in a second
 * pass routes each child edge through row, side and root ports. The root shape is then aligned
 * with rootAlignment, shifted to span its children, and finished by AdjustConnectors. Oy supplies
 * ChildComparer for ordering children.
 */
namespace l {
	public class nQO:neM {
		public static readonly object cmc="y.layout.tree.GridNodePlacer.GRID_DPKEY";
		private neM.Amg rootAlignment;
		/// <summary>
		/// The shorter constructors fill in neM.AEX.I and then neM.Amg.k.
		/// </summary>
		public nQO():this(neM.AEX.I) {
		}
		public nQO(neM.AEX matrix):this(matrix,neM.Amg.k) {
		}
		public nQO(neM.AEX matrix,neM.Amg alignment):base(matrix) {
			rootAlignment=alignment;
		}
		protected override VC gR(DH node) {
			return VC.v;
		}
		protected override neC Oj(DH node,VC direction) {
			neC result=Y(node);
			// A node with H 0 gets no rows; only its connectors are adjusted.
			if(node.H==0) {
				AdjustConnectors(node,(sbyte)direction,result);
				return result;
			}
			DD gridMap=node.d.nO(cmc);
			if(gridMap==null) {
				gridMap=new nQO.ZeroGridMap();
			}
			node.G(new nQO.GridIndexComparer(gridMap));
			result.u(-result.I()-cix);
			double max=double.MinValue;
			// Starting from the grid index of node.b.A means a child with that same index opens no
			// new row; only an index above the current one does.
			int currentGrid=gridMap.R(node.b.A);
			nM sideLine=CreateLine(0d);
			nM rowLine=CreateLine(0d);
			neC firstShape=null;
			neC lastShape=null;
			Di edges=node.WM();
			while(edges.r) {
				Dp edge=edges.T;
				DH child=edge.A;
				int grid=gridMap.R(child);
				if(grid>currentGrid) {
					// max carries over from every earlier shape, not just the previous row, when
					// the new row line is set past it by cix.
					rowLine=CreateLine(max+cix);
					sideLine=CreateLine(0d);
				}
				currentGrid=grid;
				neC shape=L(child);
				if(firstShape==null) {
					firstShape=shape;
				}
				lastShape=shape;
				shape.W(rowLine,cix);
				double left=shape.h();
				shape.gz(3).x(0d,left,shape.P());
				shape.u(sideLine,cix);
				double right=shape.P();
				sideLine.N(0d,left,right);
				shape.Be(sideLine);
				shape.PP();
				max=nfM.l(max,shape.I(),'Ŭ',346);
				edges.e();
			}
			rootAlignment.P(result,cjc,cix);
			result.PP();
			max=double.MinValue;
			currentGrid=gridMap.R(node.b.A);
			rowLine=CreateLine(0d);
			neO.AEi rootPort=new neO.AEi(new ni(0d,rowLine.U-result.Ps()/2d-cix));
			neO.AEi rowPort=new neO.AEi(new ni(0d,rowLine.U));
			neO.AEi sidePort=new neO.AEi(new ni(firstShape.d()/2d,0d));
			edges=node.WM();
			while(edges.r) {
				Dp edge=edges.T;
				DH child=edge.A;
				neC shape=L(child);
				int grid=gridMap.R(child);
				if(grid>currentGrid) {
					// rowPort follows each new row using the max built up in this second loop,
					// which restarts from double.MinValue.
					rowPort=new neO.AEi(new ni(0d,rowLine.U+max+cix));
					currentGrid=grid;
				}
				// Every connector receives the three ports in the same order: row, side, root.
				neO.AEj connector=m(edge,shape);
				connector.gw(rowPort);
				connector.gw(sidePort);
				connector.gw(rootPort);
				connector.gB(1);
				connector.gy(2);
				connector.gB(3);
				connector.A();
				max=nfM.l(max,shape.I(),'\0',54);
				edges.e();
			}
			result.wf(cjc);
			if(firstShape!=null) {
				nM shift=new nM(nUj.N(result.d(),firstShape.P(),'ʠ','˅'),nfM.l(result.q(),lastShape.P(),'Ē',292),firstShape.h());
				result.Bm(shift);
			}
			AdjustConnectors(node,(sbyte)direction,result);
			return result;
		}
		private nM CreateLine(double value) {
			return new nM(double.MinValue,double.MaxValue,value);
		}
		public override System.Collections.IComparer Oy() {
			return new nQO.ChildComparer(this);
		}
		private void AdjustConnectors(DH node,sbyte direction,neC shape) {
			// A node without node.a returns at once, so shape.W is not called for it.
			if(node.a==null) {
				return;
			}
			sj placement=m(node);
			neO.AEf connectors=q(node,shape);
			// Only direction 2 changes connectors when placement.P matches none of its cases; the
			// other directions then leave them as they are.
			switch(direction) {
			case 0: {
				switch((sbyte)placement.P) {
				case 1: {
					connectors.N(0,true);
					break;
				}
				case 2: {
					connectors.G(0,true);
					break;
				}
				case 8: {
					connectors.o(0,true);
					connectors.N(1,true);
					break;
				}
				default: {
					break;
				}
				}
				break;
			}
			case 1: {
				switch((sbyte)placement.P) {
				case 4: {
					connectors.k(0,true);
					break;
				}
				case 2: {
					connectors.G(0,true);
					connectors.k(0,true);
					break;
				}
				case 8: {
					connectors.o(0,true);
					break;
				}
				default: {
					break;
				}
				}
				break;
			}
			case 2: {
				switch((sbyte)placement.P) {
				case 1: {
					connectors.N(0,true);
					connectors.o(1,true);
					break;
				}
				case 2: {
					connectors.G(0,true);
					connectors.k(1,true);
					break;
				}
				case 8: {
					connectors.o(1,true);
					break;
				}
				default: {
					connectors.k(1,true);
					break;
				}
				}
				break;
			}
			case 3: {
				switch((sbyte)placement.P) {
				case 1: {
					connectors.N(0,true);
					break;
				}
				case 2: {
					connectors.G(0,true);
					break;
				}
				case 4: {
					connectors.k(0,true);
					connectors.N(0,true);
					break;
				}
				default: {
					break;
				}
				}
				break;
			}
			default: {
				break;
			}
			}
			shape.W();
		}
		public virtual neM.Amg d {
			get {
				return rootAlignment;
			}
			set {
				rootAlignment=value;
			}
		}
		private sealed class GridIndexComparer:System.Collections.IComparer {
			private readonly DD gridMap;
			public GridIndexComparer(DD map) {
				gridMap=map;
			}
			public int Compare(object a,object b) {
				DH first=((Dp)a).A;
				DH second=((Dp)b).A;
				int firstGrid=gridMap.R(first);
				int secondGrid=gridMap.R(second);
				if(firstGrid==secondGrid) {
					return 0;
				}
				if(firstGrid<secondGrid) {
					return -1;
				}
				return 1;
			}
		}
		private sealed class ChildComparer:System.Collections.IComparer {
			private readonly nQO placer;
			public ChildComparer(nQO owner) {
				placer=owner;
			}
			/// <summary>
			/// Orders children by grid index first, then by the transformed center X coordinate
			/// within a row. Children in the same row with equal center X coordinates compare as
			/// equal.
			/// </summary>
			public int Compare(object a,object b) {
				DH node1=((Dp)a).A;
				DH node2=((Dp)b).A;
				zaldaNia.jalsaTro.Algorithms.Graph graph=node1.d;
				DD gridMap=graph.nO(nQO.cmc);
				if(gridMap==null) {
					gridMap=new nQO.ZeroGridMap();
				}
				int grid1=gridMap.R(node1);
				int grid2=gridMap.R(node2);
				if(grid1!=grid2) {
					if(grid1<grid2) {
						return -1;
					}
					return 1;
				}
				pn positionMap=(pn)(object)graph;
				positionMap.nU(node1);
				positionMap.nU(node2);
				ni center1=neM.v(placer.ciz,new ni(positionMap.G(node1),positionMap.Y(node1)));
				ni center2=neM.v(placer.ciz,new ni(positionMap.G(node2),positionMap.Y(node2)));
				if(center1.bc<center2.bc) {
					return -1;
				}
				if(center1.bc>center2.bc) {
					return 1;
				}
				return 0;
			}
		}
		private sealed class ZeroGridMap:pO {
			/// <summary>
			/// Every key maps to 0, so without a grid map all children share one row and
			/// ChildComparer falls back to the transformed x coordinates.
			/// </summary>
			public override int R(object key) {
				return 0;
			}
		}
	}
}
