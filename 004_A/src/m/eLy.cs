/*
 * Keeps the faces of a planar embedding of a graph. Each edge gets a record, created on first use,
 * that holds its reverse twin, an inserted flag and its face. Faces are traced by following a
 * successor rule from edge to edge, and are stored in m, with the chosen outer face in bpc. Twins
 * must exist before tracing. Mg adds missing reverse edges, and Re later deletes them and hands
 * the edge map back to the graph.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace m {
   internal class eLy {
      protected Graph bpb;
      public eB m;
      protected exT bpc;

      WO edgeData;
      private readonly eKN nextFaceEdge;

      public eLy(Graph G) 
	  {
         nextFaceEdge = new Rch(this);
         bpb = G;
         edgeData = G.Vn();
         m = new eB();
      }

      virtual public Graph k() {
         return bpb;
      }

      /// <summary>
      /// Creates the reverse of E, links the two as twins and flags the new edge as inserted so Re
      /// can remove it.
      /// </summary>
      virtual public Wv Mg(Wv E) {
         Wv E2 = bpb.x(E.M, E.c);
         b(E, E2);
         Mu(E2).w(true);
         return E2;
      }

      virtual public void b(Wv E1, Wv E2) {
         Mu(E1).a(E2);
         Mu(E2).a(E1);
      }

      virtual public Wv MM(Wv E) {
         return Mu(E).U();
      }

      virtual public exW U() {
         return new eKf(m);
      }

      virtual public exT s() {
         return bpc;
      }

      virtual public void d(exT F) {
         bpc = F;
      }

      virtual public int G() {
         return m.u;
      }

      virtual public exT MK(Wv E) {
         return Mu(E).w();
      }

      virtual public void dK(Wv E, exT F) {
         Mu(E).a(F);
      }

      /// <summary>
      /// Runs eKy's BB and then Re, so inserted reverse edges are gone afterwards.
      /// </summary>
      virtual public void Y() {
         eKy F = new eKy(this);
         F.BB();
         F.Re();
      }

      virtual public void A()
	  {
		 a(nextFaceEdge);
      }

      /// <summary>
      /// Follows ni from i1, adding each edge to a new face and recording the face on it, until it
      /// reaches an edge already marked in b (indexed by the edge's t). b is shared across calls,
      /// so each edge lands in one face. Stopping anywhere but the start edge throws the non-planar
      /// exception.
      /// </summary>
      virtual public exT gL(Wv i1, eKN ni, bool[] b) 
	  {
         exT f = new exT();
         Wv i2 = i1;
         Wv i3;
         for (;;) {
            f.eB(i1);
            Mu(i1).a(f);
            b[i1.t]=true;
            i3 = ni.QI(i1);
            if (b[i3.t]) {
               break;
            }
            i1=i3;
         } // for ends here
         if (i3!=i2) throw new System.Exception("Graph is not Planar !");
         m.Add(f);
         return f;
      }

      virtual public exe DV() {
         return new eKU();
      }

      virtual public void a(exe V) {
          ((eKU)V).m();
      }

      /// <summary>
      /// Circular successor around the node: past the last edge it wraps to the first edge of e.c;
      /// ME does the same backwards with e.c.a.
      /// </summary>
      virtual public Wv QQ(Wv e) {
         Wv ni = e.S; 
		 if(ni != null)
		 {
		 	return ni;
		 }
		 return e.c.E;
      }

      virtual public Wv ME(Wv e) {
         Wv ni = e.d;
		 if(ni != null)
		 {
		 	return ni;
		 }
		 return e.c.a;
      }

      /// <summary>
      /// The next edge on a face is the successor of e's twin in that circular order, so every edge
      /// needs a twin set through Mg or b.
      /// </summary>
      virtual protected Wv Mf(Wv e) {
         return QQ(MM(e));
      }

      /// <summary>
      /// Deletes every edge flagged as inserted, then passes the edge data map to rD.
      /// </summary>
      virtual public void Re() {
         Wm p = bpb.VA();
         while(p.Q) {
            Wv e = p.M;
            if(MD(e)) {
               bpb.rq(e);
            }
            p.L();
         }
         bpb.rD(edgeData);
      }

      /// <summary>
      /// True only when an outer face is set and is one of the faces in m.
      /// </summary>
      virtual public bool j() {
         if(s() == null)
            return false;
         exT outer = s();
         bool found = false;
         exW faces = U();
         while(faces.Q) {
            exT face = faces.hd();
            if(outer == face) {
               found = true;
            }
            faces.L();
         }
         return found;
      }

      public override string ToString() {
         StringBuilder sb = new StringBuilder();
         
		 sb.Append("Facelist:\n");

         exW faces = U();
         while (faces.Q) {
            exT face = faces.hd();
            sb.Append("Face :");
            if (bpc == face)
               sb.Append("  --> Outer-Face <---");
            sb.Append("\n");
            sb.Append(face);
            sb.Append("\n");
            faces.L();
         } // while ends here
         return sb.ToString();
      }

      virtual public void Mx(Wv e) {
         dK(e, true);
      }

      virtual public void dK(Wv e, bool b) {
         Mu(e).w(b);
      }

      virtual public bool MD(Wv e) {
         return Mu(e).q();
      }

      virtual public void DD() {
         WJ.w("CIRCULAR OUTEDGE ORDER");
         WB ND = bpb.VD();
         while (ND.Q) {
            WJ.w("Node: " + ND.f);
            Wm IW = ND.f.Yg();
            while (IW.Q) {
               WJ.w("  edge: " + IW.M);
               IW.L();
            }
            ND.L();
         }
      }

      virtual public void DK() {
         WJ.w("SHOWING FACES");
         exW F = U();
         while (F.Q) {
            WJ.w("Face: " + F.hd());
            F.L();
         }
      }

      /// <summary>
      /// Creates the record through the overridable Rt on first access, so a subclass can supply a
      /// derived record type.
      /// </summary>
      virtual protected Rcl Mu(Wv e) {
         Rcl info = (Rcl) edgeData.U(e);
         if (info == null) {
            info = Rt();
            edgeData.U(e, info);
         }
         return info;
      }

      virtual protected Rcl Rt() {
         return new Rcl();
      }

      /// <summary>
      /// Per-edge record holding the twin edge, the inserted flag and the face the edge borders.
      /// </summary>
      public class Rcl {
         virtual internal void a(Wv ie) {
            twin = ie;
         }

         virtual internal Wv U() {
            return twin;
         }

         virtual internal bool q() {
            return inserted;
         }

         virtual internal void w(bool x) {
            inserted = x;
         }

         virtual internal exT w() {
            return face;
         }

         virtual internal void a(exT x) {
            face = x;
         }

		private Wv twin;
		private bool inserted;
		private exT face;

         public Rcl() {}
      }

	  private sealed class Rch : eKN
    {
       private readonly eLy owner;

       public Rch(eLy eLy)
       {
          owner = eLy;
       }

       public Wv QI(Wv E)
       {
          return owner.Mf(E);
       } 
    }

  }

}
