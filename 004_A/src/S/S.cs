/*
 * Files graph edges under the partition cells that hold them so that each cell's contents can be
 * passed to the graph together. DuH first runs J(), which swaps each edge whose end cells fail
 * Dus.I for a new edge between representatives from Dus.H and maps each replacement back to its
 * original. Then t() files every edge in the Duf of the iv() cell shared by both of its ends.
 * J(cell), yy(cell), U() and X() then send that stored data to graph.z or graph.Op, r() undoes the
 * swap, and K() hands the per-cell data and the map back.
 */
namespace S {
	using System;
	using System.Collections;
	using System.Text.RegularExpressions;
	internal sealed class Duf : DuM {
		public Duf() {L = new eM();}
		public void B() {L.Clear();}
		public void yC(Dz d) {L.Add(d);}
		public void a(Dz d) {L.Remove( (object)(d) );}
		/// <summary>
		/// Edges go to graph.z before the a() nodes of the Q cells; yC(graph) calls graph.Op in the
		/// opposite order, so what went out last comes back first.
		/// </summary>
		public void a(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			for (eD edges = L.c(); edges.L; ((Df)edges).h()) {graph.z(edges.h);}
			for (Df cells = Q.it(); cells.L; cells.h()) {var cell = (DRz)(cells.N);graph.z(cell.a());}
		}
		public void yC(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			for (Df cells = Q.it(); cells.L; cells.h()) {var cell = (DRz)(cells.N);graph.Op(cell.a());}
			for (eD edges = L.c(); edges.L; ((Df)edges).h()) {graph.Op(edges.h);}
		}
		public override string ToString() {return Kw.BL.F( (object)(L) ,686,715 );}
		/// <summary>
		/// Once case 1 runs, parity is key*key+key, which is key*(key+1) and therefore even, so
		/// case 6 moves to 7 and returns result. That result is null, or the Regex.Replace output
		/// if case 4 or 11 ran last.
		/// </summary>
		internal static string N<T0, T1, T2> (T2 input,T0 pattern,T1 replacement,int seed,short key) where T0: class where T1: class where T2: class {
			IEnumerable result=null;int parity=0;int round=0;var table=uI.B;var first=MP.OG.D;var second=DDT.TT;int state=10;
			while(true) {
				switch(state) {
					case 10:round=0;state=table[209]-216;break;
					case 0:state=((seed^key)-117^round)==0?first[609]-22174:8;break;
					case 8:result=null;state=1;break;
					case 4:case 11:result=Regex.Replace((string)(object)(input),(string)(object)(pattern),(string)(object)(replacement));state=second[287]-16267;break;
					case 1:++round;DMD.TP[386] = DMD.TP[386] * key & 181;parity=key*key;parity=key+parity;state=6;break;
					case 3:case 6:state=parity%2!=0?0:7;break;
					case 5:case 7:return result as string;
					case 9:state=first[419]-42169;break;
					default:state=10;break;
				}
			}
		}
	}
	internal sealed class DuH: Dub,DuK {
		protected zaldaNia.jalsaTro.Algorithms.Graph graph; protected DuD partition; protected DuO cellData;private eL originalEdges;
		/// <summary>
		/// The map from graph.pb() is handed back through graph.DQ in K(), together with the cell
		/// data.
		/// </summary>
		public DuH(zaldaNia.jalsaTro.Algorithms.Graph graph,DuD partition) {this.graph = graph;this.partition = partition;cellData = this.partition.c();clm = new eM();originalEdges = this.graph.pb();W();}
		public void W() {cellData.yh( (Dub)(this) );}
		public void K() {partition.a(cellData);graph.DQ(originalEdges);}
		[System.Runtime.CompilerServices.SpecialName]public object gx() {return new Duf();}
		[System.Runtime.CompilerServices.SpecialName]public DRb gy() {return cellData.gy();}
		/// <summary>
		/// Precondition: both ends of every edge must share one iv() cell, otherwise this throws.
		/// Calling J() first arranges that by replacing every edge whose end cells fail Dus.I.
		/// </summary>
		public void t() {
			W();
			for (eD edges = graph.pj(); edges.L; ((Df)edges).h()) {
				Dz edge = edges.h;
				var source = partition.a(edge.c);
				var target = partition.a(edge.J);
				if ( (object)(source.iv())!=(object)(target.iv()) ) {throw new System.Exception("Replace edges by their representatives!");}
				var data = (Duf)(cellData.yh((Duu)(object)(source.iv())));
				data.yC(edge);
			}
		}
		public void J(DRz cell) {var data = (Duf)( cellData.yh((Duu)(cell)) );data.a(graph);}
		public void yy(DRz cell) {var data = (Duf)( cellData.yh((Duu)(cell)) );data.yC(graph);}
		public void U() {Due.D( new NHS(this) ,cellData);}
		public void X() {Due.D( new NHK(this) ,cellData);}
		/// <summary>
		/// The replacement joins the a() nodes of the two representatives. It is kept in clm and
		/// mapped to the original edge so that r() and yy(Dz) can find it, and the original edge is
		/// then passed to graph.z.
		/// </summary>
		public void J() {
			for (eD edges = graph.pj(); edges.L; ((Df)edges).h()) {
				Dz edge = edges.h;
				DRz source = partition.a(edge.c);
				DRz target = partition.a(edge.J);
				if (Dus.I(source,target)) {continue;}
				DRb[] representatives = Dus.H(source,target);
				var sourceRepresentative = (DRz)(object)(representatives[0]);
				var targetRepresentative = (DRz)(object)(representatives[1]);
				var replacement = graph.Q(sourceRepresentative.a(),targetRepresentative.a());
				clm.Add(replacement);
				originalEdges.h(replacement,edge);
				graph.z(edge);
			}
		}
		/// <summary>
		/// The original edge is restored before its replacement is removed; clm then starts
		/// empty.
		/// </summary>
		public void r() {var edges = clm.c();while(edges.L) {var replacement = edges.h;graph.Op( (Dz)(originalEdges.u(replacement)) );graph.H(replacement);((Df)edges).h();}clm = new eM();}
		[System.Runtime.CompilerServices.SpecialName]public eM g() {return clm;}
		public Dz yy(Dz replacement) {return (Dz)(originalEdges.u(replacement));}
		/// <summary>
		/// Cells where iw() is true are skipped. For every other cell, NHS passes the cell's Duf
		/// contents to graph.z through a(graph), and NHK passes them to graph.Op through yC(graph).
		/// </summary>
		public sealed class NHS: DRI {private readonly DuH owner;public void Cm( DRb cell) {if(cell.iw()) {return;}var data = (Duf)(owner.cellData.yh((Duu)(object)(cell)));data.a(owner.graph);}internal NHS(DuH owner) {this.owner=owner;}}
		public sealed class NHK: DRI {private readonly DuH owner;public void Cm( DRb cell) {if(cell.iw()) {return;}var data = (Duf)(owner.cellData.yh((Duu)(object)(cell)));data.yC(owner.graph);}internal NHK(DuH owner) {this.owner=owner;}}
	}
}
