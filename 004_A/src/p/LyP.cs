using System;
using System.Text;

namespace p {
    ///<summary>
    /// Keeps orthogonal shape information for a planar embedded graph.
    /// It provides node markers (dummy, normal, virtual), per-edge shape strings,
    /// angles, gradients, weights and discrete coordinates, and operations to
    /// derive, split, merge and validate these shapes.
    ///</summary>
    internal partial class LyP {
        public sealed class TjQ {
            private int value;
            
            ///<summary> 
            ///    returns the marker value of the node.
            /// </summary>
            internal int U() {
                return value;
            }
            
            ///<summary> 
            ///    sets the marker value of the node.
            /// </summary>
            ///<param name='newValue'>marker value</param>
            internal void U(int newValue) {
                value = newValue;
            }
            public TjQ() {
            }
        }
    
        ///<summary>
        /// Data stored for each edge: angle, shape string, gradient, weight and discrete coordinates.
        ///</summary>
        public class Tje :LkD.TsT {
        
            private int angle;
            ///<summary> 
            ///    returns the angle value of this edge.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual int d() {
                return angle;
            }
            
            ///<summary> 
            ///    sets the angle value of this edge.
            /// </summary>
            ///<param name='newAngle'>new angle value</param>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual void b(int newAngle) {
                angle = newAngle;
            }
            private string shape;
            ///<summary> 
            ///    returns the shape string of this edge.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual string b() {
                return shape;
            }
            
            ///<summary> 
            ///    sets the shape string of this edge.
            /// </summary>
            ///<param name='newShape'>shape string to be set</param>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual void a(string newShape) {
                shape = newShape;
            }
            /// <summary>
            /// int.MinValue means no gradient has been set; an explicit value of int.MinValue
            /// cannot be told apart from unset.
            /// </summary>
            private int gradient = int.MinValue;
            ///<summary> 
            ///    returns the gradient of this edge, int.MinValue if not set.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual int e() {
                return gradient;
            }
            
            ///<summary> 
            ///    sets the gradient of this edge.
            /// </summary>
            ///<param name='newGradient'>gradient to be set</param>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual void a(int newGradient) {
                gradient = newGradient;
            }
            private double weight = 1d;
            ///<summary> 
            ///    returns the weight of this edge.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual double c() {
                return weight;
            }
            
            ///<summary> 
            ///    sets the weight of this edge.
            /// </summary>
            ///<param name='newWeight'>weight to be set</param>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual void a(double newWeight) {
                weight = newWeight;
            }
            internal int ccr;
            internal int F;
            private readonly LyP owner;
            internal Tje(LyP structure) {
                owner = structure;
            }
        }
        private static double roundingOffset = 1e-3;
        /// <summary> the planar structure this object refers to</summary>
        private LTZ embedding;
        /// <summary> the planar structure if it keeps node markers itself, else null</summary>
        private LkD markedEmbedding;
        /// <summary> edge data map</summary>
        private nT edgeLabels;
        /// <summary> node data map</summary>
        private ny nodeLabels;
        /// <summary> whether the planar structure was created by this object</summary>
        private bool ownsEmbedding;
        
        ///<summary> 
        ///    creates a structure for a graph.
        ///    Note: creates a new planar structure for it.
        /// </summary>
        ///<param name='graph'>graph</param>
        public LyP(zaldaNia.jalsaTro.Algorithms.Graph graph) : this(new LTZ(graph)){
            ownsEmbedding = true;
        }
        
        ///<summary> 
        ///    creates a structure referring this planar structure.
        /// </summary>
        ///<param name='planar'>representative of planar structure</param>
        public LyP(LTZ planar) {
            embedding = planar;
            // A marked planar structure keeps node markers itself, so no node map is created and
            // node markers are read from it.
            if(embedding is LkD)
                markedEmbedding = (LkD)embedding;
            else {
                markedEmbedding = null;
                nodeLabels = p().gn();
            }
            ccm = new Lr();
            edgeLabels = p().gx();
        }
        
        ///<summary> 
        ///    creates a structure referring this marked planar structure.
        /// </summary>
        ///<param name='planar'>marked planar structure</param>
        public LyP(LkD planar) : this((LTZ)planar){
        }
        
        ///<summary> 
        ///    Returns the referred graph.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.jalsaTro.Algorithms.Graph p() {
            return embedding.k();
        }
        
        ///<summary> 
        ///    Returns the referred planar structure.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual LTZ o() {
            return embedding;
        }
        
        ///<summary> 
        ///    Returns the edge the planar structure associates with the given edge.
        /// </summary>
        ///<param name='edge'>edge</param>
        public virtual LZ xh(LZ edge) {
            return embedding.N(edge);
        }
        
        ///<summary> 
        ///    Associates two edges in the planar structure.
        /// </summary>
        ///<param name='edge'>first edge</param>
        ///<param name='other'>second edge</param>
        public virtual void Gy(LZ edge, LZ other) {
            embedding.e(edge, other);
        }
        
        ///<summary> 
        ///    Returns a cursor over all faces of the planar structure.
        /// </summary>
        public virtual LDk F() {
            return embedding.J();
        }
        
        ///<summary> 
        ///    returns the outer face of the planar structure,
        ///    or null if not set
        /// </summary>
        ///<returns>
        ///outer face or null
        ///</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual LDi y() {
            return embedding.s();
        }
        
        ///<summary> 
        ///    sets the outer face of the planar structure.
        /// </summary>
        ///<param name='face'>outer face</param>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(LDi face) {
            embedding.d(face);
        }
        
        ///<summary> 
        ///    returns the number of faces (including the outer face).
        /// </summary>
        public virtual int X() {
            return embedding.T();
        }
        
        ///<summary> 
        ///    Returns the face of the given edge.
        /// </summary>
        ///<param name='edge'>edge</param>
        public virtual LDi F(LZ edge) {
            return embedding.F(edge);
        }
        
        ///<summary> 
        ///    recomputes the faces of the planar structure.
        /// </summary>
        public virtual void T() {
            embedding.U();
        }
        
        public virtual void N() {
            embedding.e();
        }
        
        ///<summary> 
        ///    returns the face index manager.
        /// </summary>
        public virtual LDD ID() {
            return embedding.X();
        }
        
        ///<summary> 
        ///    assigns the face index manager.
        /// </summary>
        public virtual void a(LDD indices) {
            embedding.a(indices);
        }
        
        ///<summary> 
        ///    returns true if the embedding is planar.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool c() {
            return embedding.p();
        }
        
        public virtual void xP(LZ edge) {
            embedding.TT(edge);
        }
        
        public virtual bool DF(LZ edge) {
            return embedding.TA(edge);
        }
        
        ///<summary> 
        ///    sets the marker value of a node, either in the marked planar
        ///    structure or in the own node data.
        /// </summary>
        ///<param name='node'>node</param>
        ///<param name='marker'>marker value</param>
        protected virtual void Gy(nD node, int marker) {
            if(markedEmbedding == null)
                this.xZ(node).U(marker);
            else
                markedEmbedding.cy(node, marker);
        }
        
        ///<summary> 
        ///    returns the marker value of a node.
        /// </summary>
        protected virtual int xI(nD node) {
            if(markedEmbedding == null)
                return this.xZ(node).U();
            else
                return markedEmbedding.d(node);
        }
        
        ///<summary> 
        ///    Takes over the node markers (dummy, normal, virtual) of a marked planar structure.
        /// </summary>
        public virtual void II() {
            // Copies markers only from a marked planar structure; in that case the markers are
            // written back into that same structure.
            if(embedding is LkD) {
                LkD marked=(LkD)embedding;
                ng nodes=p().gp();
                while(((LU)nodes).u) {
                    nD node=nodes.u;
                    if(marked.sn(node))
                        this.xv(node);
                    if(marked.qu(node))
                        this.xE(node);
                    if(marked.sK(node))
                        this.xh(node);
                    nodes.s();
                }
            }
        }
        ///<summary> 
        ///    returns true, if this node is a normal node, i.e. its marker is 1.
        /// </summary>
        ///<param name='node'>node to be checked</param>
        public virtual bool xP(nD node) {
            return xI(node)==1;
        }
        
        ///<summary> 
        ///    Marks a normal node, i.e. marker 1.
        /// </summary>
        public virtual void xE(nD node) {
            Gy(node, 1);
        }
        
        ///<summary> 
        ///    returns true, if this node is a dummy node, i.e. its marker is 0.
        /// </summary>
        ///<param name='node'>node to be checked</param>
        public virtual bool xt(nD node) {
            return xI(node)==0;
        }
        
        ///<summary> 
        ///    Marks a dummy node, i.e. marker 0.
        /// </summary>
        public virtual void xv(nD node) {
            Gy(node, 0);
        }
        
        ///<summary> 
        ///    returns the number of normal nodes.
        /// </summary>
        public virtual int Io() {
            int count=0;
            ng nodes=this.p().gp();
            while(((LU)nodes).u) {
                if(this.xP(nodes.u))
                    count++;
                nodes.s();
            }
            return count;
        }
        
        ///<summary> 
        ///    Marks a virtual (bend) node, i.e. marker 2.
        /// </summary>
        public virtual void xh(nD node) {
            Gy(node, 2);
        }
        
        ///<summary> 
        ///    returns true, if this node is a virtual (bend) node, i.e. its marker is 2.
        /// </summary>
        ///<param name='node'>node to be checked</param>
        public virtual bool xy(nD node) {
            return xI(node)==2;
        }
        
        ///<summary> 
        ///    returns true, if the node is virtual or normal.
        /// </summary>
        ///<param name='node'>node to be checked</param>
        public virtual bool xO(nD node) {
            return this.xy(node) || this.xP(node);
        }
        
        ///<summary> 
        ///    Assigns an angle to an edge
        /// </summary>
        ///<param name='edge'>edge</param>
        ///<param name='angle'>value</param>
        public virtual void GO(LZ edge, int angle) {
            this.xy(edge).b(angle);
        }
        
        ///<summary> 
        ///    Assigns a rounded double angle to an edge
        /// </summary>
        ///<param name='edge'>edge</param>
        ///<param name='angle'>value</param>
        public virtual void GO(LZ edge, double angle) {
            // Adds a small offset before rounding, so a value just below a whole number, such as
            // 0.9996, becomes 1 rather than 0.
            this.xy(edge).b(nS.Ep(LyB.TcN.h(angle+roundingOffset, 954, 'ϥ')));
        }
        
        ///<summary> 
        ///    Returns the angle of an edge
        /// </summary>
        ///<param name='edge'>edge</param>
        ///<returns>
        ///angle of the edge
        ///</returns>
        public virtual int xE(LZ edge) {
            return this.xy(edge).d();
        }
        
        ///<summary> 
        ///    Returns the shape string of an edge
        /// </summary>
        ///<param name='edge'>edge</param>
        ///<returns>
        ///shape string of the edge
        ///</returns>
        public virtual string xu(LZ edge) {
            return this.xy(edge).b();
        }
        
        ///<summary> 
        ///    Assigns a shape string to an edge
        /// </summary>
        ///<param name='edge'>edge</param>
        ///<param name='shape'>shape string</param>
        public virtual void Gy(LZ edge, string shape) {
            this.xy(edge).a(shape);
        }
        
        ///<summary> 
        ///    Assigns a single character shape to an edge
        /// </summary>
        ///<param name='edge'>edge</param>
        ///<param name='shape'>character to represent the shape</param>
        public virtual void Gy(LZ edge, char shape) {
            char[] e=new char[1];
            e[0]=shape;
            this.xy(edge).a(new string(e));
        }
        
        ///<summary> 
        ///    Assigns the string form of a direction as shape of an edge.
        /// </summary>
        ///<param name='edge'>edge</param>
        ///<param name='direction'>direction</param>
        public virtual void Gy(LZ edge, LDT direction) {
            this.xy(edge).a(rS.sZ.j<object>(direction, 557, 617));
        }
        
        ///<summary> 
        ///    Sets the shape of the associated edge to the inverted shape of this edge.
        /// </summary>
        ///<param name='edge'>edge</param>
        public virtual void xt(LZ edge) {
            LZ d=this.xh(edge);
            string e=this.xu(edge);
            // A null shape stays null on the reverse edge instead of being inverted.
            if(e==null) {
                this.Gy(d, (string)null);
                return;
            }
            this.Gy(d, LyP.Dl(e));
        }
        
        ///<summary> 
        ///    Returns the inverted shape string.
        /// </summary>
        ///<param name='shape'>shape string to be inverted</param>
        ///<returns>
        ///inverted shape string
        ///</returns>
        public static string Dl(string shape) {
            System.Text.StringBuilder d=new System.Text.StringBuilder();
            // Reads the shape backwards and inverts each direction, because the reverse edge
            // passes the same bends in the opposite order.
            for(int e=shape.Length-1; e>=0; e--) {
                LDT f=LDT.i(shape[e]);
                f=f.d();
                LDM.D<System.Text.StringBuilder, string>(d, rS.sZ.j<object>(f, 263, 323), '̻', 803);
            }
            return d.ToString();
        }
        
        ///<summary> 
        ///    Derives the shapes of all edges by walking the faces, starting at the given edge.
        /// </summary>
        ///<param name='edgeMarks'>turn marks ('&lt;', '&gt;') per edge</param>
        ///<param name='startEdge'>start edge</param>
        ///<param name='startDirection'>direction assigned to the reverse of the start edge</param>
        public virtual void A(nT edgeMarks, LZ startEdge, LDT startDirection) {
            // Per-face flags and entry edges, indexed by the face numbers assigned in the loop
            // below.
            bool[] g=new bool[this.X()];
            LZ[] h=new LZ[this.X()];
            LDD j=this.ID();
            int k=0;
            for(LDk l=this.F(); l.u; l.s()) {
                LDi m= l.hd();
                j.mK(m, k);
                h[k]=null;
                g[k]=false;
                k++;
            }
            LDk r=this.F();
            LZ start=this.xh(startEdge);
            LDi face=this.F(start);
            // The reverse of the start edge gets the start direction first, so the first face walk
            // can read its heading from it.
            this.Gy(this.xh(start), rS.sZ.j<object>(startDirection, 549, 609));
            h[j.J(face)]=start;
            int done=0;
            while(done<this.X()) {
                // next face that is not yet handled but has a known edge
                while(g[j.J(face)] || h[j.J(face)]==null) {
                    r.s();
                    if(!r.u)
                        r=this.F();
                    face=r.hd();
                }
                LZ edge=h[j.J(face)];
                // The reverse of the entry edge already has a shape, so its first direction,
                // inverted, gives the heading in which the walk enters this face.
                LDT direction=LDT.i(this.xu(this.xh(edge))[0]).d();
                nL edges=face.p();
                // Moves the face cursor to the entry edge so the walk starts right after it.
                while(edges.X!=edge)
                    edges.s();
                LZ first=edge;
                do {
                    edges.ny();
                    edge=edges.X;
                    // The incoming heading is inverted and then turned by the angle stored on the
                    // next edge.
                    LDT angle=direction.d().qB(this.xE(edge));
                    string marks=(string)edgeMarks.n(edge);
                    string shape;
                    if(marks.Length>0) {
                        // The shape begins with the start direction, and each '<' or '>' mark
                        // turns it once and adds one more direction. Example: the marks "<>" give
                        // three characters.
                        System.Text.StringBuilder builder=new System.Text.StringBuilder(rS.sZ.j<object>(angle, 963, 903));
                        for(int i=0; i<marks.Length; i++) {
                            if(marks[i]=='<')
                                angle=angle.h();
                            else if(marks[i]=='>')
                                angle=angle.c();
                            LDM.D<System.Text.StringBuilder, string>(builder, rS.sZ.j<object>(angle, 891, 831), 'ȣ', 571);
                        }
                        shape=rS.sZ.j<object>(builder, 229, 161);
                    } else
                        shape=rS.sZ.j<object>(angle, 30, 90);
                    this.Gy(edge, shape);
                    // The reverse edge enters the neighbouring face, so that face gets an entry
                    // edge and can be processed later.
                    h[j.J(this.F(this.xh(edge)))]=this.xh(edge);
                    // The last direction of the shape is the heading carried on to the next edge
                    // of the face.
                    direction=LDT.i(shape[shape.Length-1]);
                } while(edge!=first);
                g[j.J(face)]=true;
                done++;
            }
            // Puts the face index manager back, after it was filled with the 0..n-1 numbering that
            // the arrays above rely on.
            this.a(j);
        }
        
        ///<summary> 
        ///    returns for each of the four directions how many edges of the node point there.
        /// </summary>
        ///<param name='node'>node to be checked</param>
        public virtual int[] xa(nD node) {
            int[] d;
            d= new int[4];
            for(nL e=node.ss(); e.u; e.s()) {
                LZ f=e.X;
                LDT g=LDT.i(this.xu(f)[0]);
                d[g.o()]++;
            }
            return d;
        }
        
        ///<summary> 
        ///    returns for each of the four directions how many edges of the node point there,
        ///    split by the angle class of the edge.
        /// </summary>
        ///<param name='node'>node to be checked</param>
        public virtual int[][] xu(nD node) {
            int[][] d;
            d= new int[][]{new int[3], new int[3], new int[3], new int[3]};
            for(nL e=node.ss(); e.u; e.s()) {
                LZ f=e.X;
                LDT g=LDT.i(this.xu(f)[0]);
                // Edges toward dummy or normal nodes go in the middle class; edges toward bends
                // are classed by the angle 1 or 3 at the reverse edge.
                if(this.xt(f.w) || this.xP(f.w))
                    d[g.o()][1]++;
                else if(this.xE(this.xh(f))==1)
                    d[g.o()][0]++;
                else if(this.xE(this.xh(f))==3)
                    d[g.o()][2]++;
                else
                    nr.nP(SW.P<object, object>("Cannot classify edge : ", f, 927, 1004));
            }
            return d;
        }
        
        ///<summary> 
        ///    returns the direction index of the first shape character of the edge
        /// </summary>
        ///<param name='edge'>edge to be considered</param>
        public virtual int Db(LZ edge) {
            string d;
            d=this.xu(edge);
            return LDT.i(d[0]).o();
        }
        
        ///<summary> 
        ///    returns the direction of the first shape character of the edge
        /// </summary>
        ///<param name='edge'>edge to be determined</param>
        public virtual LDT DS(LZ edge) {
            string d;
            d=this.xu(edge);
            return LDT.i(d[0]);
        }
        
        ///<summary> 
        ///    return gradient of edge
        /// </summary>
        ///<param name='edge'>edge</param>
        public virtual int xO(LZ edge) {
            LyP.Tje d=this.xy(edge);
            return d.e();
        }
        
        ///<summary> 
        ///    returns true, if a gradient is set for the edge
        /// </summary>
        ///<param name='edge'>edge</param>
        public virtual bool xa(LZ edge) {
            LyP.Tje d=this.xy(edge);
            return d.e()!=int.MinValue;
        }
        
        ///<summary> 
        ///    set gradient of edge..
        /// </summary>
        ///<param name='edge'>the edge</param>
        ///<param name='gradient'>gradient value to be set</param>
        public virtual void Gy(LZ edge, int gradient) {
            LyP.Tje e=this.xy(edge);
            e.a(gradient);
        }
        
        ///<summary> 
        ///    return weight of edge
        /// </summary>
        ///<param name='edge'>edge</param>
        public virtual double xZ(LZ edge) {
            LyP.Tje d=this.xy(edge);
            return d.c();
        }
        
        ///<summary> 
        ///    set weight of edge..
        /// </summary>
        ///<param name='edge'>the edge</param>
        ///<param name='weight'>weight to be set</param>
        public virtual void Gy(LZ edge, double weight) {
            LyP.Tje e=this.xy(edge);
            e.a(weight);
        }
        
        ///<summary> 
        ///    set x-coordinate/discrete point value
        /// </summary>
        ///<param name='edge'>edge</param>
        ///<param name='x'>the x-value to be set</param>
        public virtual void R(LZ edge, int x) {
            this.xy(edge).ccr=x;
        }
        
        ///<summary> 
        ///    set y-coordinate/discrete point value
        /// </summary>
        ///<param name='edge'>edge</param>
        ///<param name='y'>the y-value to be set</param>
        public virtual void S(LZ edge, int y) {
            this.xy(edge).F=y;
        }
        
        ///<summary> 
        ///    returns x-coordinate/discrete point value
        /// </summary>
        ///<param name='edge'>edge</param>
        public virtual int DQ(LZ edge) {
            return this.xy(edge).ccr;
        }
        
        ///<summary> 
        ///    returns y-coordinate/discrete point value
        /// </summary>
        ///<param name='edge'>edge</param>
        public virtual int DM(LZ edge) {
            return this.xy(edge).F;
        }
        
        ///<summary> 
        ///    registers a modification listener.
        /// </summary>
        ///<param name='listener'>listener to be registered</param>
        public virtual void a(LDn listener) {
            ccm.Add(listener);
        }
        
        ///<summary> 
        ///    returns a cursor over the registered modification listeners.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual LU i() {
            return ccm.s();
        }
        
        ///<summary> 
        ///    Splits an edge with a simple shape into a path and transfers
        ///    directions and angles to the new edges.
        /// </summary>
        ///<param name='edge'>edge to be split</param>
        ///<param name='count'>split count passed to the planar structure</param>
        public virtual nk M(LZ edge, int count) {
            LkD g=(LkD)o();
            // Only shapes of one direction character can be split here; every segment gets that
            // same direction.
            if(this.xu(edge).Length==1) {
                LDT exitCode;
                LDT exitExamineCode;
                exitCode=this.DS(edge);
                exitExamineCode=exitCode.d();
                int edgeAngle=this.xE(edge);
                int examineAngle=this.xE(this.xh(edge));
                nk s1=g.cy(edge, count);
                for(nL lastIter=s1.e(); lastIter.u; lastIter.s()) {
                    LZ modifiedDummy=lastIter.X;
                    this.Gy(modifiedDummy, exitCode);
                    this.Gy(this.xh(modifiedDummy), exitExamineCode);
                    // Only the segment at the original source keeps the stored reverse angle;
                    // every other segment gets angle 2 there, a straight pass through a split
                    // node.
                    if(modifiedDummy.w==edge.w)
                        this.GO(this.xh(modifiedDummy), examineAngle);
                    else
                        this.GO(this.xh(modifiedDummy), 2);
                    // Likewise only the segment ending at the original target keeps the edge's own
                    // angle.
                    if(modifiedDummy.b==edge.b)
                        this.GO(modifiedDummy, edgeAngle);
                    else
                        this.GO(modifiedDummy, 2);
                    // Every new split node is marked as a dummy.
                    if(modifiedDummy.w!=edge.w)
                        this.xv(modifiedDummy.w);
                }
                return s1;
            } else {
                throw new System.Exception(hA.K<string, string>("Shape not simple: ", xu(edge), 912, 1016));
            }
        }

        ///<summary> 
        ///    Splits an edge according to its shape and assigns shapes and angles to the parts.
        /// </summary>
        ///<param name='edge'>edge to be split</param>
        public virtual void De(LZ edge) {
            if(embedding.TA(edge)) {
                throw new System.ArgumentException("Edge: "+edge+" is inserted !");
            }
            string compAngle=this.xu(edge);
            // A one-character shape has no bends, so there is nothing to split.
            if(compAngle.Length==1)
                return;
            LZ reverse=this.xh(edge);
            string reverseAngle=this.xu(reverse);
            LkD g=(LkD)this.o();
            // A shape of length n needs n-1 bend nodes, and so n segments.
            nk s1=g.cy(edge, compAngle.Length-1);
            int compAngleN=0;
            for(nL laufit=s1.e(); laufit.u; laufit.s()) {
                LZ segment=laufit.X;
                LZ segmentReverse=this.xh(segment);
                nD bendNode=segment.w;
                if(compAngleN==0)
                    this.GO(segment, this.xE(edge));
                else {
                    int compA=LDT.i(compAngle[compAngleN-1]).o();
                    int corrA=LDT.i(compAngle[compAngleN]).o();
                    // The angle at a bend is the difference of the direction indices of two
                    // consecutive shape characters, normalised through the direction type.
                    this.GO(segment, LDT.F(compA-corrA).o());
                }
                if(compAngleN==compAngle.Length-1)
                    this.GO(segmentReverse, this.xE(reverse));
                else {
                    // The reverse shape is read from its end, so segment k of the edge lines up
                    // with character length-k-1 of the reverse shape.
                    int revA=LDT.i(reverseAngle[reverseAngle.Length-compAngleN-2]).o();
                    int revB=LDT.i(reverseAngle[reverseAngle.Length-compAngleN-1]).o();
                    this.GO(segmentReverse, LDT.F(revA-revB).o());
                    // Each inner split node is marked as a bend; the last segment ends at the old
                    // target, which keeps its own marker.
                    this.xh(bendNode);
                    g.qZ(bendNode);
                }
                // A '+' character leaves the shape that the split gave to the segment unchanged.
                if(compAngle[compAngleN]!='+')
                    this.Gy(segment, compAngle[compAngleN]);
                if(reverseAngle[reverseAngle.Length-compAngleN-1]!='+')
                    this.Gy(segmentReverse, reverseAngle[reverseAngle.Length-compAngleN-1]);
                compAngleN++;
            }
        }
        
        ///<summary> 
        ///    Removes bends with 180 degree angles by merging their two edges.
        /// </summary>
        public virtual void IG() {
            zaldaNia.jalsaTro.Algorithms.Graph graph=this.p();
            LkD planar=(LkD)this.o();
            ng nodes=graph.gp();
            while(((LU)nodes).u) {
                nD node=nodes.u;
                if(this.xy(node)) {
                    nL edges=node.ss();
                    LZ first=edges.X;
                    edges.s();
                    LZ second=edges.X;
                    // The bend is removed only when the first edge's direction, inverted, relates
                    // to the second edge's direction by this test, as for a straight 180 degree
                    // pass.
                    if(this.DS(first).d().qB(this.DS(second))) {
                        LZ firstReverse=planar.N(first);
                        LZ secondReverse=planar.N(second);
                        string shape=this.xu(firstReverse);
                        // Joins the shape of the reverse of the first edge with the shape of the
                        // second edge cut by one character at that shared point.
                        shape=hA.K<string, string>(shape, nS.p(this.xu(second), 1), 951, 991);
                        double firstAngle=this.xE(firstReverse);
                        double secondAngle=this.xE(secondReverse);
                        // Records whether either side lay on the outer face before the merge,
                        // because merging replaces these faces and the outer face must then be set
                        // again.
                        bool firstOuter=planar.F(first)==planar.s();
                        bool reverseOuter=planar.F(firstReverse)==planar.s();
                        LZ merged=planar.sB(node);
                        LZ mergedReverse=planar.N(merged);
                        // The merged edge may come out in either orientation; each branch maps the
                        // shape, angles and outer face onto the matching side.
                        if(merged.b==firstReverse.b && merged.w==second.w) {
                            this.Gy(merged, shape);
                            this.xt(merged);
                            this.GO(merged, firstAngle);
                            this.GO(mergedReverse, secondAngle);
                            if(reverseOuter)
                                planar.d(planar.F(merged));
                            if(firstOuter)
                                planar.d(planar.F(mergedReverse));
                            if(graph is aq) {
                                aq layoutGraph=(aq)graph;
                                layoutGraph.o(merged, layoutGraph.aX(firstReverse));
                                layoutGraph.I(merged, layoutGraph.ac(second));
                                layoutGraph.P(merged, nv.C);
                            }
                        } else if(merged.b==secondReverse.b && merged.w==first.w) {
                            this.Gy(mergedReverse, shape);
                            this.xt(mergedReverse);
                            this.GO(merged, secondAngle);
                            this.GO(mergedReverse, firstAngle);
                            if(firstOuter)
                                planar.d(planar.F(merged));
                            if(reverseOuter)
                                planar.d(planar.F(mergedReverse));
                            if(graph is aq) {
                                aq layoutGraph=(aq)graph;
                                layoutGraph.o(merged, layoutGraph.aX(secondReverse));
                                layoutGraph.I(merged, layoutGraph.ac(first));
                                layoutGraph.P(merged, nv.C);
                            }
                        } else
                            throw new System.Exception("Error in remove 180 degree bends");
                    }
                }
                nodes.s();
            }
            // Faces are recomputed once after all merges, so face lookups inside the loop still
            // see the earlier faces.
            embedding.U();
        }
        
        ///<summary> 
        ///    Removes all bend nodes by merging their two edges and keeping the bend points.
        /// </summary>
        public virtual void IF() {
            aq graph=(aq)this.p();
            LkD planar=(LkD)this.o();
            ng nodes=graph.gp();
            while(((LU)nodes).u) {
                nD node=nodes.u;
                if(this.xy(node)) {
                    nL edges=node.ss();
                    LZ first=edges.X;
                    edges.s();
                    LZ second=edges.X;
                    LZ firstReverse=planar.N(first);
                    LZ secondReverse=planar.N(second);
                    Ly sourcePoint=graph.aX(firstReverse);
                    Ly targetPoint=graph.ac(second);
                    Ly bendPoint=graph.p(node);
                    Lr points=graph.aG(firstReverse);
                    // Bend points in order: those of the first part, the removed node's position,
                    // then those of the second part.
                    points.Add(bendPoint);
                    points.yu(graph.aG(second));
                    LZ merged=planar.sB(node);
                    LZ mergedReverse=planar.N(merged);
                    if(merged.b==firstReverse.b && merged.w==second.w) {
                        graph.o(merged, sourcePoint);
                        graph.I(merged, targetPoint);
                        graph.P(merged, points);
                        // Copies layout data from the merged edge onto its reverse, so both
                        // orientations agree.
                        yx.A(graph, mergedReverse, merged);
                    } else if(merged.b==secondReverse.b && merged.w==first.w) {
                        graph.o(mergedReverse, sourcePoint);
                        graph.I(mergedReverse, targetPoint);
                        graph.P(mergedReverse, points);
                        yx.A(graph, merged, mergedReverse);
                    } else
                        throw new System.Exception("Error in remove bend");
                }
                nodes.s();
            }
            embedding.U();
        }
        
        ///<summary> 
        ///    checks data, shapes, angles and outer face for consistency.
        /// </summary>
        public virtual void IQ() {
            nr.e(this, "Check if all necessary data is set..");
            for(nL r=this.p().gD(); r.u; r.s()) {
                LZ d=r.X;
                if(this.xu(d)==null)
                    throw new System.Exception("Null shape !");
                // Shapes must hold at least one character, and angles must lie in 0..4.
                if(ET.u<string>(this.xu(d), 'ʵ', '˘')==0)
                    throw new System.Exception("Empty shape !");
                if(this.xE(d)<0 || this.xE(d)>4)
                    throw new System.Exception("Angle out of bounds !");
            }
            nr.V(this, 0, "Check if reverse directions are compatible..");
            for(nL o=this.p().gD(); o.u; o.s()) {
                LZ d=o.X;
                string shape=this.xu(d);
                string inverted=LyP.Dl(shape);
                if(!Wc.U<string, string>(inverted, this.xu(this.xh(d)), 760, 666))
                    throw new System.Exception(jQ.K<object, object, object>("Shapes are not compatible for ", d, " !", '\u0001', '@'));
            }
            nr.V(this, 0, "Check if sum of angles around a node is four..");
            ng angleSumIterator= this.p().gp();
            while(((LU)angleSumIterator).u) {
                nD node= angleSumIterator.u;
                int cpx=0;
                // An isolated node has no edges to carry angles, so it counts as a full turn of 4
                // by itself.
                if(node.j==0)
                    cpx=4;
                for(nL incidentEdges=node.ss(); incidentEdges.u; incidentEdges.s())
                    cpx+=this.xE(incidentEdges.X);
                if(cpx!=4)
                    throw new System.Exception("Node [" + node + "] has anglesum != 4 (" + cpx + ") !");
                angleSumIterator.s();
            }
            nr.V(this, 0, "Check if angles are compatible with shape..");
            ng nodes=this.p().gp();
            while(((LU)nodes).u) {
                for(nL i=nodes.u.ss(); i.u; i.s()) {
                    LZ d=i.X;
                    LZ e=this.embedding.fj(d);
                    int j=this.Db(d);
                    int k=this.Db(e);
                    int l=this.xE(e);
                    // C# % keeps the sign of the dividend, so a negative difference is shifted
                    // into 0..3. Example: direction indices 3 and 1 give (1-3)%4 = -2, which
                    // becomes 2.
                    int m=(k-j)%4;
                    if(m<0)
                        m+=4;
                    // The angle is reduced mod 4 as well, so an angle of 4 (a full turn around a
                    // node of degree one) is matched by a direction difference of 0.
                    if(m!=l%4)
                        throw new System.Exception("Angle <-> shape inconsistency ( "+d+"["+this.xu(d)+"],  "+e+"["+this.xu(e)+"], angle field "+l+", shape: "+m+" ) !");
                }
                nodes.s();
            }
            nr.V(this, 0, "Check if outer face is set correctly..");
            if(this.y()==null)
                throw new System.Exception("No outer face defined !");
            else {
                LDi faceCtrl=this.y();
                bool doubly=false;
                LDk storage=this.F();
                while(storage.u) {
                    LDi face=storage.hd();
                    if(face==faceCtrl) {
                        doubly=true;
                        break;
                    }
                    storage.s();
                }
                if(!doubly)
                    throw new System.Exception("Non existing face set to outer face : "+faceCtrl);
            }
        }
        
        ///<summary> 
        ///    logs the shapes of the edges around each node.
        /// </summary>
        public virtual void Iu() {
            ng cx= this.p().gp();
            while(((LU)cx).u) {
                nD nodeIter= cx.u;
                nr.nP("node: "+ nodeIter +" index: "+nodeIter.Q);
                string compSubject = "";
                nL cpy=nodeIter.ss();
                // Walks the edges cyclically, as many steps as there are edges; next to a bend it
                // also adds the shape of the bend's other edge.
                for(int i=0; i<cpy.R; i++) {
                    LZ edge=cpy.X;
                    compSubject+=this.xu(edge);
                    nD opposite=edge.nL(nodeIter);
                    if(this.xy(opposite)) {
                        nL bendEdges=opposite.ss();
                        // At a bend, skips the edge that leads back, so the shape of the onward
                        // edge is the one added.
                        if(bendEdges.X==this.xh(edge))
                            bendEdges.ny();
                        compSubject+=this.xu(bendEdges.X);
                    }
                    compSubject+=" , ";
                    cpy.ny();
                }
                nr.nP("\t"+compSubject);
                cx.s();
            }
        }
        
        ///<summary> 
        ///    checks if all shapes are simple, i.e. consist of one character.
        /// </summary>
        public virtual void IK() {
            for(nL b=this.p().gD(); b.u; b.s()) {
                LZ d=b.X;
                if(this.xu(d)==null)
                    throw new System.Exception("Null shape !");
                // Every shape must be exactly one character long, because the face angle sums
                // below expect edges with no bends.
                if(ET.u<string>(this.xu(d), 'Ǆ', 'Ʃ')!=1)
                    throw new System.Exception("non-simple shape !");
            }
        }
        
        ///<summary> 
        ///    checks the angle sum of all faces
        /// </summary>
        public virtual void Ia() {
            this.IK();
            for(LDk b=this.F(); b.u; b.s()) {
                LDi face=b.hd();
                int angle=0;
                int maxCount=0;
                for(nL angIter=face.p(); angIter.u; angIter.s()) {
                    angle+=this.xE(angIter.X);
                    maxCount++;
                }
                if(face==this.y()) {
                    // An outer face with n edges needs an angle sum of 2n+4. Example: a square has
                    // four edges with angle 3 each, so 12 = 2*4+4.
                    if(angle==2*maxCount+4)
                        continue;
                    throw new System.Exception("Outer Face ( " + face + " ) has wrong angle sum (" + angle + " != " + (2*maxCount+4) + " ) !");
                }
                // An inner face with n edges needs an angle sum of 2n-4. Example: a square has
                // four edges with angle 1 each, so 4 = 2*4-4.
                if(angle!=2*maxCount-4)
                    throw new System.Exception("Inner Face ( " + face + " ) has wrong angle sum (" + angle + " != " + (2*maxCount-4) + " ) !");
            }
        }
        
        ///<summary> 
        ///    test, if graph planar embedding is correct.
        /// </summary>
        public virtual void IX() {
            if(!this.c())
                throw new System.Exception("Graph is not planar !");
        }
        
        ///<summary> 
        ///    returns true if the angle at the associated edge is 1, false if it is 3.
        /// </summary>
        ///<param name='edge'>edge to be checked</param>
        protected virtual bool xI(LZ edge) {
            // Looks at the cyclic neighbour of the reverse edge at the far node; only angles 1 and
            // 3 are valid, anything else throws.
            LZ d=this.embedding.fj(this.embedding.N(edge));
            int e=this.xE(d);
            if(e==1)
                return true;
            else if(e==3)
                return false;
            throw new System.Exception("Undefined Angle: "+e);
        }
        
        ///<summary> 
        ///    test if the edge leads from a dummy node through two bends and can be removed.
        /// </summary>
        protected virtual bool xv(LZ edge) {
            // Candidate for removal: starts at a dummy node, leads to a bend, and the next edge
            // also ends at a bend, with a zero angle and opposite turns at the two bends.
            LZ d=this.embedding.U(edge);
            if(!this.xt(edge.b))
                return false;
            if(!this.xy(edge.w) || !this.xy(d.w))
                return false;
            if(this.xE(edge)!=0)
                return false;
            if(!this.xI(d))
                return false;
            return !this.xI(edge);
        }
        
        ///<summary> 
        ///    marks all edges whose angle deficiency cannot be compensated.
        /// </summary>
        public virtual bool[] Iy() {
            // One flag per edge, indexed by the edge index, so edge indices must stay below the
            // edge count of the graph.
            bool[] b=new bool[this.p().t];
            for(ng l=this.p().gp(); ((LU)l).u; l.s()) {
                nD n= l.u;
                if(!this.xt(n))
                    continue;
                for(nL r=n.ss(); r.u; r.s()) {
                    LZ s= r.X;
                    if(!this.xy(s.w))
                        continue;
                    LZ w=this.embedding.fj(s);
                    LZ z=this.embedding.U(s);
                    // A zero angle toward the cyclic neighbour cannot be compensated unless that
                    // neighbour also ends at a bend whose angle checks do not both return true.
                    if(this.xE(w)==0) {
                        if(this.xy(w.w)) {
                            if(this.xI(w) && this.xI(s))
                                b[s.R]=true;
                        } else
                            b[s.R]=true;
                    }
                    // The same rule for the zero angle on the other side, where both angle checks
                    // must be false to escape marking.
                    if(this.xE(s)==0) {
                        if(this.xy(z.w)) {
                            if(!this.xI(z) && !this.xI(s))
                                b[s.R]=true;
                        } else
                            b[s.R]=true;
                    }
                }
            }
            for(LDk k=this.embedding.J(); k.u; k.s()) {
                LDi face=k.hd();
                LZ start=null;
                nL o=face.p();
                // Picks a start edge of the face that the removal test would not flag, so the walk
                // below has a fixed end point.
                while(o.u) {
                    start=o.X;
                    bool skip;
                    if(this.xt(start.b))
                        skip=this.xv(start);
                    else
                        skip=this.xt(start.w);
                    if(!skip)
                        break;
                    o.s();
                }
                // If some edge passed the test, step one past it so the walk ends on it; if none
                // did, restart at the first edge and use the last edge checked as the stop marker.
                if(o.u)
                    o.ny();
                else
                    o.t();
                // Walks the face once around, starting just after the edge chosen above, so every
                // edge except that start edge is visited; the start edge only acts as the stop
                // marker.
                while(o.X!=start) {
                    LZ s=o.X;
                    LZ t=this.embedding.U(s);
                    if(this.xv(s)) {
                        // Edge reached by going to the reverse of the next edge, taking its cyclic
                        // neighbour and reversing again; if that edge is already marked, this edge
                        // takes the mark, otherwise the next edge does.
                        LZ v=this.embedding.N(this.embedding.fj(this.embedding.N(t)));
                        if(b[v.R])
                            b[s.R]=true;
                        else
                            b[t.R]=true;
                    }
                    o.ny();
                }
            }
            return b;
        }
        
        ///<summary> 
        ///    checks that each direction at a node holds at most one unmarked edge
        ///    and that no bend has more than one marked edge.
        /// </summary>
        public virtual void Ip() {
            bool[] b=this.Iy();
            nx[] d=new nx[4];
            for(int e=0; e<4; e++) {
                d[e]=new nx();
            }
            for(ng g=this.p().gp(); ((LU)g).u; g.s()) {
                nD h= g.u;
                for(int j=0; j<4; j++) {
                    d[j].Clear();
                }
                LZ first=null;
                for(nL k=h.ss(); k.u; k.s()) {
                    // Starts at an edge with a positive angle; if the node has none, first stays
                    // null and the node is skipped.
                    if(this.xE(k.X)>0) {
                        first=k.X;
                        break;
                    }
                }
                if(first==null)
                    continue;
                LZ m=first;
                do {
                    m=this.embedding.fj(m);
                    // Sorts the edges around the node by the direction of their first shape
                    // character, going in cyclic order so each direction bucket keeps the
                    // embedding order.
                    d[this.DS(m).F()].Add(m);
                } while(m!=first);
                // Any second unflagged edge in one direction throws.
                for(int direction=0; direction<4; direction++) {
                    int r=0;
                    for(int s=0; s<d[direction].Count; s++) {
                        LZ t=(LZ)d[direction].x(s);
                        // Edges flagged by the deficiency check are allowed to share a direction;
                        // at most one unflagged edge may point in each direction.
                        if(b[t.R])
                            continue;
                        if(r>0)
                            throw new System.Exception("More than one non Kandinsky edge !");
                        r++;
                    }
                }
            }
            for(ng nodes=this.p().gp(); ((LU)nodes).u; nodes.s()) {
                nD v=nodes.u;
                if(!this.xy(v))
                    continue;
                // Counts the flagged edges at a bend; more than one means the bend is shared by
                // two zero-degree angles.
                int wc=0;
                for(nL u=v.sX(); u.u; u.s()) {
                    if(b[u.X.R])
                        wc++;
                }
                if(wc>1)
                    throw new System.Exception(jQ.K<object, object, object>("Bend: ", v, " is assigned to two zero-degree angles !", 'Ɠ', 'ǒ'));
            }
        }
        
        ///<summary> 
        ///    Releases the data maps and, if created here, the planar structure.
        /// </summary>
        public virtual void IR() {
            this.p().RY(edgeLabels);
            // The node map exists only when the structure does not keep markers itself, so it is
            // released only then.
            if(markedEmbedding==null)
                this.p().RS(nodeLabels);
            // A planar structure passed in from outside is left alone; only one created by the
            // constructor is disposed.
            if(ownsEmbedding)
                embedding.Gq();
        }
        ///<summary> 
        ///    returns number of bends of the shapes.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int q() {
            int b=0;
            nL laufIT;
            laufIT=this.p().gD();
            while(laufIT.u) {
                LZ e=laufIT.X;
                b+=ET.u<string>(this.xu(e), 'Ϛ', 'η')-1;
                laufIT.s();
            }
            // Each edge and its reverse carry the same shape read backwards, so each bend is
            // counted twice; shape length minus one gives the bends of one direction.
            return b / 2;
        }
        
        ///<summary> 
        ///    returns shape information of all edges.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual string u() {
            System.Text.StringBuilder b=new System.Text.StringBuilder();
            ng c= this.p().gp();
            while(((LU)c).u) {
                nL e;
                e= c.u.ss();
                while(e.u) {
                    LZ d=e.X;
                    LDM.D<System.Text.StringBuilder, string>(b, LDM.P(new object[]{d, ": ", this.xu(d), "\n"}, 'ǿ', 487), 'ɮ', 630);
                    e.s();
                }
                c.s();
            }
            return b.ToString();
        }
        
        ///<summary> 
        ///    returns angle information of all edges.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual string n() {
            System.Text.StringBuilder b=new System.Text.StringBuilder();
            for(nL e=this.p().gD(); e.u; e.s()) {
                LZ d=e.X;
                LDM.D<System.Text.StringBuilder, string>(b, LDM.P(new object[]{d, ": ", this.xE(d), "\n"}, 'Ƥ', 444), '=', 37);
            }
            return b.ToString();
        }

        ///<summary> 
        ///    returns the data object of a node, creating it if missing.
        /// </summary>
        protected virtual LyP.TjQ xZ(nD node) {
            // Node data is created lazily, so reading the marker of a node that was never set
            // returns the default 0, which means dummy.
            LyP.TjQ d= (LyP.TjQ)nodeLabels.n(node);
            if(d==null) {
                d=Iv();
                nodeLabels.n(node, d);
            }
            return d;
        }
        
        ///<summary> 
        ///    returns a new node data object.
        /// </summary>
        protected virtual LyP.TjQ Iv() {
            return new LyP.TjQ();
        }
        
        ///<summary> 
        ///    returns the data object of an edge, creating it if missing.
        /// </summary>
        protected virtual LyP.Tje xy(LZ edge) {
            // Edge data is created lazily with the defaults: angle 0, null shape, no gradient and
            // weight 1.
            LyP.Tje d=(LyP.Tje)edgeLabels.n(edge);
            if(d==null) {
                d=mG();
                edgeLabels.n(edge, d);
            }
            return d;
        }
        
        ///<summary> 
        ///    returns a new edge data object.
        /// </summary>
        protected virtual LyP.Tje mG() {
            return new LyP.Tje(this);
        }
    }
}
