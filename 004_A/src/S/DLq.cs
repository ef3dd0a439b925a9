using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;
namespace S{
	internal partial class DLq{
		private readonly DjX defaultPredecessor;
		protected Graph cbp;
		//Face that becomes the outer face
		protected DRG cbq;
		private eL edgeInfoMap;
		
		/// <summary>
		/// Creates an EmbeddableGraph given an (Half-)edgeless, undirected Graph
		/// </summary>
		public DLq(Graph b):base(){
			defaultPredecessor=new DefaultPredecessor(this);
			cbp=b;
			edgeInfoMap=b.pb();
			h=new DX();
		}
		/// <summary>
		/// Returns a reference to the undirected, (half-)edgeless Graph that the GraphEmbedding is based upon. 
		/// </summary>
		public virtual Graph k(){
			return cbp;
		}
		/// <summary>
		/// Creates the reverse Edge of an Edge, makes both twin Edges and marks the new Edge as inserted. 
		/// </summary>
		/// <returns> the newly created reverse Edge </returns>
		public virtual Dz Q(Dz b){
			// The reverse edge runs from the target of b back to its source, which is the opposite
			// direction of b.
			Dz c=cbp.Q(b.J,b.c);
			L(b,c);
			// Only the new reverse edge is marked as inserted, so eO later removes it and keeps
			// the original edge.
			Y(c).I(true);
			return c;
		}
		/// <summary>
		/// Sets two Edges to be twin Edges. 
		/// </summary>
		/// <param name="b">
		/// an Edge that is part in the Embedding. 
		/// </param>
		/// <param name="c">
		/// an Edge that is part in the Embedding. 
		/// </param>
		public virtual void L(Dz b,Dz c){
			Y(b).a(c);
			Y(c).a(b);
		}
		/// <summary>
		/// Returns the opposite Edge of an edge.
		/// <b>PRE:</b> edge is embedded.
		/// </summary>
		public virtual Dz H(Dz b){
			return Y(b).L();
		}
		/// <summary>
		/// Returns an RaIter over all Faces of this Embedding. 
		/// </summary>
		public virtual DRa K(){
			return new DjP(h);
		}
		/// <summary>
		/// Returns the Face that will become the Outer-Face after the embedding process is finished. 
		/// </summary>
		public virtual DRG s(){
			return cbq;
		}
		/// <summary>
		/// Sets the Face that will become the Outer-Face after the EmbeddingProcess is finished. 
		/// </summary>
		public virtual void d(DRG b){
			cbq=b;
		}
		/// <summary>
		/// Returns the number of Faces in the Embedding. 
		/// <b>PRE</b> After the computation has been finished. 
		/// </summary>
		public virtual int t(){
			return h.c;
		}
		/// <summary>
		/// Returns the Face that lies on the right side of the Edge. 
		/// </summary>
		public virtual DRG v(Dz b){
			return Y(b).H();
		}
		/// <summary>
		/// Set the Face on the right side of the Edge.
		/// </summary>
		public virtual void wu(Dz b,DRG c){
			Y(b).a(c);
		}
		/// <summary>
		/// This method builds up the complete Embedding. <br>
		/// <b>PRE:</b> The graph is a no self-loops and parallel-edges undirected Graph with
		/// no Edges at all assigned and the Computing Process has not yet been performed. <br>
		/// <b>POST:</b> The planar Embedding is computed. <br>
		/// </summary>
		public virtual void g(){
			Djq b=new Djq(this);
			b.J();
			b.eO();
		}
		/// <summary>
		/// Finds all faces that were not found during the planarity test and adds them to the embedding 
		/// </summary>
		public virtual void M(){
			a(defaultPredecessor);
		}
		/// <summary>
		/// Constructs the embedding using the specified next face predecessor 
		/// </summary>
		public virtual void a(DjX b){
			h=new DX();
			// With no edges there are no faces; the face list stays empty.
			if(cbp.M==0){
				return;
			}
			// Indexed by edge index, so edge indices must lie in [0, M).
			bool[] c=new bool[cbp.M];
			eD e;
			for(e=cbp.pj();e.L;((Df)e).h()){
				Dz f=e.h;
				if(c[f.h]){
					continue;
				} 
				SV(f,b,c);
			}
			// The outer face is cleared whenever faces are rebuilt, because the old outer face is
			// no longer one of the new faces.
			d(null);
		}
		/// <summary>
		/// Creates a face containing the specified <code>startEdge</code>.
		/// </summary>
		public virtual DRG SV(Dz b,DjX c,bool[] e){
			DRG f=new DRG();
			Dz i=b;
			// Walks the predecessor function from the start edge, marking each edge, until it
			// returns to the start; reaching an already used edge that is not the start means two
			// faces would share an edge.
			while (true){
				f.Ck(b);
				Y(b).a(f);
				e[b.h]=true;
				Dz l=c.Aw(b);
				// Visits every edge of the graph exactly once, since each edge is marked on the
				// face that claims it.
				if(!e[l.h]){
					b=l;
					continue;
				}
				if(l==i){
					break;
				}
				else{
					throw new Exception("Graph is not Planar !");
				}
			}
			h.Add(f);
			return f;
		}
		/// <summary>
		/// Return a new Call-object that can invoke the Embedder on a EmbeddableGraph.
		/// </summary>
		public virtual DRC E(){
			return new Djs();
		}
		/// <summary>
		/// Embedds the EmbeddableGraph that the Call refers to in the Face in which the Call is located. 
		/// </summary>
		public virtual void a(DRC b){
			((Djs)(object)b).Y();
		}
		/// <summary>
		/// Return the first outgoing edge of the embedded graph that lies on the face of edge.
		/// </summary>
		public virtual Dz F(Dz b){
			Dz c=b.K;
			// Falls back to the first outgoing edge of the source node when the edge has no
			// successor.
			if(c!=null){
				return c;
			}
			return b.c.T;
		}
		/// <summary>
		/// The next face predecessor used in the default construction
		/// </summary>
		protected virtual Dz P(Dz b){
			// The next edge on a face is derived from the twin of the current edge, so every edge
			// must already have a twin set.
			return AS(H(b));
		}
		/// <summary>
		/// Checks, whether the Embedding is topological valid. This check uses Euler's formula. 
		/// </summary>
		public virtual bool p(){
			eH.E(this,0,"Planarity Check....");
			Graph graph=k();
			bool[] visited=new bool[graph.M];
			for(int i=0;i<graph.M;i++){
				visited[i]=false;
			}
			for(DRa faces=K();faces.L;faces.h()){
				DRG face=faces.hd();
				for(eD edges=face.Q();edges.L;((Df)edges).h()){
					Dz edge=edges.h;
					// Every edge may lie on exactly one face; a second visit fails the check at
					// once.
					if(visited[edge.h]){
						eH.L("Edge "+edge+" is in two faces !");
						return false;
					}
					visited[edge.h]=true;
				}
			}
			for(eD edges=cbp.pj();edges.L;((Df)edges).h()){
				if(!visited[edges.h.h]){
					eH.L("Edge "+edges.h+" is in no face !");
					return false;
				}
			}
			for(DRa faces=K();faces.L;faces.h()){
				Dz[] pair=new Dz[2];
				for(DjM pairs=faces.hd().r();pairs.L;pairs.h()){
					pairs.yz(pair);
					// Consecutive edges must chain, the target of one being the source of the
					// next, or the face is not a closed walk.
					if(pair[0].J!=pair[1].c){
						eH.L("Face is not a cycle: "+faces.hd());
						return false;
					}
				}
			}
			for(DRa faces=K();faces.L;faces.h()){
				DRG face=faces.hd();
				for(eD edges=face.Q();edges.L;((Df)edges).h()){
					if(v(edges.h)!=face){
						eH.L("Edge "+edges.h+" belongs to wrong face!");
						return false;
					}
				}
			}
			for(DRa faces=K();faces.L;faces.h()){
				DRG face=faces.hd();
				for(eD edges=face.Q();edges.L;((Df)edges).h()){
					Dz current=edges.h;
					// Steps back to the previous edge of the face and then forward again, so the
					// iterator stays on the current edge for the outer loop.
					edges.OA();
					Dz previous=edges.h;
					edges.Ob();
					Dz twin=H(previous);
					// The face order must agree with the circular order at each node: the edge
					// that follows the twin of the previous edge has to be the current edge.
					if(AS(twin)!=current){
						eH.L("Edge "+current+" in wrong order !");
						return false;
					}
				}
			}
			int nodeCount=graph.H;
			int edgeCount=graph.M;
			int faceCount=K().D;
			int componentCount=su.Q(graph).Length;
			int isolatedCount=0;
			for(eR nodes=graph.pL();nodes.L;nodes.h()){
				// Isolated nodes are subtracted because they lie on no face, so they would
				// otherwise break the Euler count.
				if(nodes.A.L==0){
					isolatedCount++;
				}
			}
			// Each undirected edge is stored as two directed half-edges, so edgeCount/2 is the
			// number of undirected edges; with V-E+F=2 per component, genus 0 means the embedding
			// is planar.
			int genus=(edgeCount/2+2*componentCount-nodeCount-isolatedCount-faceCount)/2;
			if(genus!=0){
				eH.L("genus ==  "+genus);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Removes all inserted Edges from the graph and disposes the edge information.
		/// </summary>
		public virtual void eO(){
			for(eD edges=cbp.pj();edges.L;((Df)edges).h()){
				Dz edge=edges.h;
				// Only edges marked as inserted are removed; edges of the original graph stay.
				if(K(edge)){
					cbp.H(edge);
				}
			}
			// Disposes of the edge data map, so twins, faces and inserted flags cannot be read
			// after this call.
			cbp.DQ(edgeInfoMap);
		}
		/// <summary>
		/// Returns whether the Outer-Face is set and is one of the Faces of the Embedding.
		/// </summary>
		public virtual bool j(){
			if(s()==null){
				return false;
			}
			DRG outerFace=s();
			bool found=false;
			for(DRa faces=K();faces.L;faces.h()){
				DRG face=faces.hd();
				// Scans every face and does not stop early; the result is true only if the outer
				// face is one of the faces listed.
				if(outerFace==face){
					found=true;
				}
			}
			return found;
		}
		public override string ToString(){
			StringBuilder builder=new StringBuilder();
			builder.Append("Facelist:\n");
			for(DRa faces=K();faces.L;faces.h()){
				DRG face=faces.hd();
				builder.Append("Face :");
				if(face==cbq){
					builder.Append("  --> Outer-Face <---");
				}
				builder.Append("\n");
				builder.Append(face);
				builder.Append("\n");
			}
			return builder.ToString();
		}
		/// <summary>
		/// Marks the Edge as inserted.
		/// </summary>
		public virtual void U(Dz b){
			this.wu(b,true);
		}
		/// <summary>
		/// Sets whether the Edge was inserted.
		/// </summary>
		public virtual void wu(Dz b,bool c){
			Y(b).I(c);
		}
		/// <summary>
		/// Returns whether the Edge was inserted.
		/// </summary>
		public virtual bool K(Dz b){
			return Y(b).D();
		}
		/// <summary>
		/// Prints the circular order of the outgoing Edges of every node.
		/// </summary>
		public virtual void Q(){
			eH.L("CIRCULAR OUTEDGE ORDER");
			for(eR nodes=cbp.pL();nodes.L;nodes.h()){
				eH.L("Node: "+nodes.A);
				for(eD edges=nodes.A.I();edges.L;((Df)edges).h()){
					eH.L("  edge: "+edges.h);
				}
			}
		}
		/// <summary>
		/// Prints all Faces of the Embedding.
		/// </summary>
		public virtual void B(){
			eH.L("SHOWING FACES");
			DRa b=K();
			while(b.L){
				eH.L("Face: "+b.hd());
				b.h();
			}
		}
		protected virtual DLq.NXF Y(Dz b){
			// The edge data is created on first access, so a lookup never returns null.
			DLq.NXF c=(DLq.NXF)edgeInfoMap.u(b);
			if(c==null){
				c=eS();
				edgeInfoMap.h(b,c);
			}
			return c;
		}
		protected virtual DLq.NXF eS(){
			return new DLq.NXF();
		}
		public class NXF{
			private Dz twin;
			private bool inserted;
			private DRG face;
			internal virtual void a(Dz b){
				twin=b;
			}
			internal virtual Dz L(){
				return twin;
			}
			internal virtual bool D(){
				return inserted;
			}
			internal virtual void I(bool b){
				inserted=b;
			}
			internal virtual DRG H(){
				return face;
			}
			internal virtual void a(DRG b){
				face=b;
			}
			public NXF(){
			}
		}
		private sealed class DefaultPredecessor:DjX{
			private readonly DLq embedding;
			public DefaultPredecessor(DLq b){
				embedding=b;
			}
			public Dz Aw(Dz b){
				return embedding.P(b);
			}
		}
	}
}
