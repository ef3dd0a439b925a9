/*
 * Runs a tree layout after ie checks the graph through VM.W, throwing
 * InvalidGraphStructureException when that fails. It then picks one of two routines: RR when L
 * finds a checked setting changed from its field initializer or HasUnrootedTree holds, otherwise
 * RQ followed by an sH stage. The public properties wrap those settings; the w setter keeps U as
 * the negation of its value, and the H and k setters also call N. The nested AbY adjusts VM
 * results while s is set, and AbO sets port offsets on a node's parent edge and child edges from
 * the node's bounds.
 */
namespace l {
	public partial class nQH:Tj {
		private sbyte cmi=5;
		private System.Collections.IComparer cmj=new nee();
		private int cmk=0;
		private int cml=0;
		private bool cmm=true;
		private bool cmn=true;
		private double cmo=20;
		private double a=40;
		private bool x;
		private bool s;
		private double B=0.3;
		private double T=0.5;
		private neM.AEX O=neM.AEX.I;
		public nQH() {
			U=!cmm;
			sf stage=((Tj)this).x;
			if(stage is aV) {
				((aV)stage).E=false;
			}
			OQ p=new OQ();
			p.T=false;
			this.i=p;
		}
		public override bool ie(pn a) {
			return VM.W(a,w);
		}
		public virtual bool E {
			get {
				return cmn;
			}
			set {
				cmn=value;
			}
		}
		public virtual nQp b {
			get {
				return (nQp)cmi;
			}
			set {
				switch((sbyte)value) {
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				cmi=(sbyte)value;
				return;
				default:
				// Only 0 through 5 are stored; any other value, such as 6, throws before cmi
				// changes, so the getter stays within that range.
				throw new System.ArgumentException(nMK.R<object,object>("Invalid policy: ",(object)(sbyte)value,226,244));
				}
			}
		}
		private sbyte ResolvePlacement() {
			// Reads the y property, so a cml of 0 gives 3 and any other value gives 1.
			if((int)y==0) {
				return 3;
			}
			return 1;
		}
		public virtual bool w {
			get {
				return cmm;
			}
			set {
				cmm=value;
				U=!value;
			}
		}
		public override void iU(pn graph) {
			if(!ie(graph)) {
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			if(L(graph)) {
				RR(graph);
			}else {
				RQ(graph);
				new sH().nj(graph);
			}
		}
		private bool L(pn graph) {
			// Example: with cmi 5, cmn true and the other checked fields at their initial values,
			// every test fails and RQ runs; setting cmi to any of 0 through 4, or cmn to false,
			// sends the graph to RR instead. cmk, cmo, a and cmj are never checked, and cml counts
			// only together with a B other than 0.3.
			if(O!=neM.AEX.I) {
				return true;
			}
			if(x) {
				return true;
			}
			if(s) {
				return true;
			}
			if(HasUnrootedTree(graph)) {
				return true;
			}
			if(T!=0.5) {
				return true;
			}
			if(cml==1&&B!=0.3) {
				return true;
			}
			if(cmi==3||cmi==1||cmi==2||cmi==0) {
				return true;
			}
			if(cmi==5&&!cmn) {
				return true;
			}
			return cmi==4;
		}
		private bool HasUnrootedTree(pn graph) {
			if(w) {
				if(Oj.A((zaldaNia.jalsaTro.Algorithms.Graph)graph)) {
					return !Oj.Z(graph);
				}
			}
			return false;
		}
		private bool J(Dp a,zaldaNia.jalsaTro.Algorithms.Graph graph) {
			// The result is true only when k is set and the map under Oz.G holds a non-empty OK
			// array for a; a missing map or entry gives false.
			DD nodeMap1=graph.nO(Oz.G);
			if(!k) {
				return false;
			}
			if(nodeMap1==null) {
				return false;
			}
			OK[] values=(OK[])nodeMap1.l(a);
			if(values==null) {
				return false;
			}
			return values.Length>0;
		}
		/// <summary>
		/// A node is treated as lying on the far side when it has more children than half of iPos.
		/// iPos is cached in cc under the node's parent and is computed from how many leaf children
		/// its siblings have.
		/// </summary>
		private bool u(DH node,pD cc) {
			if(node.w>1) {
				return false;
			}
			if(node.w==0) {
				return true;
			}
			DH root=node.a.d;
			int iPos=0;
			if(cc.ng(root)) {
				iPos=DT.k((System.IConvertible)(System.Nullable<int>)cc.nX(root));
			}else {
				// Each child whose RP result exceeds the current iPos sets iPos to that child's H,
				// and a child that has a non-leaf child gets -1 from RP, so it never does.
				// Example: RP results 2 then 3 with H 2 then 3 give iPos 3, and a node with H 2
				// returns true because 3/2 is 1 in integer division.
				DM eit=root.WQ();
				while(eit.r) {
					DH c=eit.c;
					if(RP(c)>iPos) {
						iPos=c.H;
					}
					eit.e();
				}
				cc.B(root,(object)iPos);
			}
			if(node.H>iPos/2) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Counts the cursor's entries but returns -1 as soon as one has H above zero; an empty
		/// cursor gives 0.
		/// </summary>
		private int RP(DH m) {
			int result=0;
			DM eit=m.WQ();
			while(eit.r) {
				result++;
				DH c=eit.c;
				if(c.H>0) {
					return -1;
				}
				eit.e();
			}
			return result;
		}
		public virtual System.Collections.IComparer Comparer {
			get {
				return cmj;
			}
			set {
				cmj=value;
			}
		}
		public virtual nQn d {
			get {
				return (nQn)cmk;
			}
			set {
				cmk=(int)value;
			}
		}
		public virtual nQD y {
			get {
				return (nQD)cml;
			}
			set {
				cml=(int)value;
			}
		}
		public virtual double Y {
			get {
				return cmo;
			}
			set {
				cmo=value;
			}
		}
		public virtual double G {
			get {
				return a;
			}
			set {
				a=value;
			}
		}
		public virtual bool H {
			get {
				return x;
			}
			set {
				x=value;
				N();
			}
		}
		public virtual bool k {
			get {
				return s;
			}
			set {
				s=value;
				N();
			}
		}
		public virtual double m {
			get {
				return B;
			}
			set {
				B=value;
			}
		}
		public virtual double X {
			get {
				return T;
			}
			set {
				T=value;
			}
		}
		public virtual neM.AEX n {
			get {
				return O;
			}
			set {
				O=value;
			}
		}
		private sealed class AbY:VM {
			private readonly nQH layouter;
			private double factor=2;
			internal AbY(nQH owner) {
				layouter=owner;
			}
			protected internal override VM.Adg MR(DH a) {
				VM.Adg p=base.MR(a);
				if(layouter.s) {
					neT result=new neT(a,bcz);
					result.Y(p,0,factor,P());
				}
				return p;
			}
			protected override VM.Adg Ml(DH a) {
				// While s is set, base.N is false only for the base call and is set to true
				// afterward, whatever its value was before.
				if(layouter.s) {
					base.N=false;
					VM.Adg p=base.Ml(a);
					base.N=true;
					return p;
				}
				return base.Ml(a);
			}
		}
		private sealed class AbO:Vi {
			private readonly sbyte parentPlacement;
			private readonly sbyte childPlacement;
			internal AbO(sbyte a,sbyte b) {
				parentPlacement=a;
				childPlacement=b;
			}
			public void DR(pn a,DH b) {
				DD vHMap=a.nO(VM.A);
				VH np=(VH)vHMap.l(b);
				neM.AEX bounds=neM.AEX.I;
				if((object)np is neM) {
					bounds=((neM)(object)np).S;
				}
				neQ s=new neQ(bounds.x(),a.nU(b));
				if(b.w>0) {
					P(b,a,s);
				}
				if(b.H>0) {
					I(b,a,s);
				}
			}
			protected void P(DH root,pn g,neQ sds) {
				Dp parentEdge=root.a;
				sbyte placement=parentPlacement;
				// Placement 3 alternates between 1 and 2: first flips once for each edge of the
				// parent that comes before root's, so root behind two earlier edges flips twice,
				// stays true and gets 1.
				if(3==placement) {
					DH parent=parentEdge.d;
					bool first=true;
					Di eit=parent.WM();
					while(eit.r) {
						Dp edge=eit.T;
						if(edge.A==root) {
							break;
						}
						first=!first;
						eit.e();
					}
					placement=first?(sbyte)1:(sbyte)2;
				}
				switch(placement) {
				case 1:
				g.m(parentEdge,new ni(sds.k()*0.5,0));
				return;
				case 2:
				g.m(parentEdge,new ni(-sds.k()*0.5,0));
				return;
				default:
				g.m(parentEdge,new ni(0,-sds.g()*0.5));
				break;
				}
			}
			protected void I(DH root,pn g,neQ sds) {
				// Placement 0 gives every child edge the same port at half of sds.g().
				if(childPlacement==0) {
					ni port=new ni(0,sds.g()*0.5);
					Di eit=root.WM();
					while(eit.r) {
						g.k(eit.T,port);
						eit.e();
					}
				}else if(childPlacement==3) {
					int nDown=root.H;
					double width=sds.k();
					double minX=-width*0.5;
					double maxX=width*0.5;
					double dxDown=width/(nDown+1);
					double y=sds.g()*0.5;
					int i=0;
					Di edges=root.WM();
					while(edges.r) {
						if(i%2==0) {
							int gap=i/2+1;
							g.k(edges.T,new ni(minX+gap*dxDown,y));
						}else {
							int gap=(i+1)/2;
							g.k(edges.T,new ni(maxX-gap*dxDown,y));
						}
						++i;
						edges.e();
					}
				}else {
					// Other placements space the ports evenly, and 2 mirrors their order. Example:
					// width 40 and three children give c -20 and d 10, so x is -10, 0, 10, or 10,
					// 0, -10 with 2.
					int count=root.H;
					double width=sds.k();
					double c=-width*0.5;
					double d=width/(count+1);
					if(childPlacement==2) {
						c*=-1d;
						d*=-1d;
					}
					double y=sds.g()*0.5;
					int b=1;
					Di ic=root.WM();
					while(ic.r) {
						g.k(ic.T,new ni(c+b*d,y));
						b++;
						ic.e();
					}
				}
			}
		}
	}
}
