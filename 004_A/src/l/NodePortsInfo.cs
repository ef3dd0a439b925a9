using System;

namespace l
{
	/// <summary>
	/// Container to store for each point with edges attached the total number of edges attached.
	/// </summary>
	internal sealed class Fvs{
		private Yd graph;
		private readonly us pointMap;
  
		private Fvs(Yd polylineGraph){
			this.graph = polylineGraph;
			pointMap = new Yg();
		}
    
		/// <param name="dataProvider">Provides the stored instance under the key <see cref="o"/> and the graph under the graph key.</param>
		public static Fvs Q(uA dataProvider){
			// The stored instance is looked up first so that all callers sharing this provider
			// reuse one counter map instead of each building its own.
			uz pd = (uz)(object)dataProvider.N.xB(o);
			Fvs npi = null;
			if (pd != null) {
				npi = (Fvs)pd.U(dataProvider);
			}
			// A new instance is built only when none was stored; it needs the polyline graph, so
			// without a graph provider or graph the result stays null.
			if (npi == null){
				Fs graphProvider = dataProvider.N.xB(Yd.ju);
				if (graphProvider != null) {
					Yd pg = (Yd)graphProvider.U(dataProvider);
					if (pg != null) {
						npi = new Fvs(pg);
						// Storing the new instance back lets later calls return the same counts;
						// without a stored provider each call yields a fresh, empty map.
						if (pd != null) {
							pd.S(dataProvider, npi);
						}
					}
				}
			}
  
			return npi;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public uO b(){
			// Collects the points whose node still expects more edges than have been counted so
			// far, including points never counted at all.
			uh tmp = new uh();
  
			if (this.graph != null) {
				for (up it = this.graph.N; it.J;) {
					Yd.jN node = ((Yd.jN) it.M());
					Yq key = node.f;
					int? degree = (int?)pointMap.xq(key);
					// A point with no entry counts as zero attached edges, so any node at it is
					// included whatever its value.
					if (degree == null || node.v > (int) degree) {
						tmp.Add(key);
					}
				}
			}
  
			return tmp;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public uO a(){
			// The complement of the other query: points that are counted and whose node value is
			// not above that count.
			uh tmp = new uh();
  
			if (this.graph != null) {
				for (up it = this.graph.N; it.J;) {
					Yd.jN node = ((Yd.jN) it.M());
					Yq key = node.f;
					int? degree = (int?)pointMap.xq(key);
					// Both queries walk the same nodes with opposite tests, so every node's point
					// lands in exactly one of the two results.
					if (degree != null && node.v <= (int) degree) {
						tmp.Add(key);
					}
				}
			}
  
			return tmp;
		}
    
		public void i(Yq point){
			// Each call adds one edge at the point; the first call starts at 1, so the third call
			// for one point stores 3.
			if (pointMap.xk(point)) {
				int count = (int)((int?)pointMap.xq(point));
				pointMap.W(point, count+1);
			}
			else {
				pointMap.W(point, 1);
			}
		}
  
		/// <summary>
		/// Key under which the shared instance is kept in the data provider.
		/// </summary>
		internal static readonly object o = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
	}

	/// <summary>
	/// Represents a complete path based on <see cref="Fvz.TdI"/>.
	/// </summary>
	internal abstract class Fvz{
		/// <summary>
		/// Bounds along path.
		/// </summary>
		protected uO u;
		/// <summary>
		/// Moving cursor that the alignment methods reposition; the path only reads and sets its
		/// coordinates.
		/// </summary>
		protected FxF coi;

		protected Fvz(FxF gc){
			u = new uh();
			coi = gc;
		}
    
		/// <summary>
		/// Appends a new bounds at the end of the path.
		/// </summary>
		/// <param name="rb"> The complete bounds object. May not be null.</param>
		/// <exception cref="System.ArgumentException"> If rb is not complete.</exception>
		internal virtual void kT(Fvz.TdI rb){
			// A bound without its first corner has no borders, so it is rejected before it can
			// enter the path.
			if (!rb.Q()) {
				throw new System.ArgumentException(zA.I<object,
					object>("RoutingBound is not complete ", rb, 905, 897));
			}

			this.u.Add(rb);
		}
    
		/// <summary>
		/// Returns the bounds at the given index along the path.
		/// </summary>
		/// <param name="index"> The index along the path.</param>
		internal virtual Fvz.TdI y(int index){
			return (Fvz.TdI)this.u.C(index);
		}
    
		private Fvz.TdI boundAt(int index, bool absolute){
			Fvz.TdI rb = y(index);
      
			if (absolute) {
				// Absolute placement uses a copy widened by 20 on every side, so a bound spanning
				// x 100 to 140 yields borders at 80 and 160; the stored bound is not changed.
				rb = rb.kF(20.0d);
			}
      
			return rb;
		}
    
		internal virtual int J(){
			return this.u.l;
		}
    
		public virtual FW kG(int i){
			return segmentFromMinY(y(i));
		}
    
		private FW segmentFromMinY(Fvz.TdI rb){
			// Runs vertically at the cursor's current x from the bound's lower y up to the
			// cursor's current y.
			return new FW(rb.Qh(), this.f(), this.g());
		}
    
		/// <param name="i"> The bounds index.</param>
		public virtual FW kT(int i){
			return segmentToMaxY(y(i));
		}
    
		private FW segmentToMaxY(Fvz.TdI rb){
			// Runs vertically at the cursor's current x from the cursor's current y to the bound's
			// upper y.
			return new FW(this.f(), rb.z(), this.g());
		}
    
		/// <summary>
		/// Place the path at the right border.
		/// </summary>
		/// <param name="index"> index of target point</param>
		internal virtual void kk(int index){
			kk(boundAt(index, false));
		}
    
		/// <summary>
		/// Extend the colored path absolutely so that its border lies at the right border
		/// </summary>
		/// <param name="index"> index of target point</param>
		internal virtual void i(int index, bool absolute){
			kk(boundAt(index, absolute));
		}
    
		/// <summary>
		/// Place the path at the right border
		/// </summary>
		/// <param name="rb"> a given bound of the path</param>
		internal virtual void kk(Fvz.TdI rb){
			moveToX(rb.N());
		}
    
		/// <summary>
		/// Place the path at the left border.
		/// </summary>
		/// <param name="index"> index of target point</param>
		internal virtual void kh(int index){
			kG(boundAt(index, false));
		}
    
		/// <summary>
		/// Extend the colored path absolutely so that its border lies at the left border
		/// </summary>
		/// <param name="index"> index of target point</param>
		internal virtual void E(int index, bool absolute){
			kG(boundAt(index, absolute));
		}
    
		/// <summary>
		/// Place the path at the left border
		/// </summary>
		/// <param name="rb"> a given bound of the path</param>
		internal virtual void kG(Fvz.TdI rb){
			moveToX(rb.t());
		}
    
		/// <summary>
		/// Place the path at the upper border.
		/// </summary>
		/// <param name="i"> index of target point</param>
		internal virtual void kq(int i){
			kh(boundAt(i, false));
		}
    
		/// <summary>
		/// Extend the colored path absolutely so that its border lies at the upper border
		/// </summary>
		/// <param name="i"> index of target point</param>
		internal virtual void v(int i, bool absolute){
			kh(boundAt(i, absolute));
		}
    
		/// <summary>
		/// Place the path at the upper border
		/// </summary>
		/// <param name="rb"> a given bound of the path</param>
		internal virtual void kh(Fvz.TdI rb){
			moveToY(rb.Qh());
		}
    
		/// <summary>
		/// Place the path at the lower border
		/// </summary>
		/// <param name="i"> index of target point</param>
		internal virtual void w(int i){
			kq(boundAt(i, false));
		}
    
		/// <summary>
		/// Extend the colored path absolutely so that its border lies at the lower border
		/// </summary>
		/// <param name="i"> index of target point</param>
		internal virtual void K(int i, bool absolute){
			kq(boundAt(i, absolute));
		}
    
		/// <summary>
		/// Place the path at the lower border
		/// </summary>
		/// <param name="rb"> a given bound of the path</param>
		internal virtual void kq(Fvz.TdI rb){
			moveToY(rb.z());
		}
  
		private void moveToY(double y){
			// Only y changes; the cursor keeps its current x.
			coi.R(g(), y);
		}
  
		private void moveToX(double x){
			// Only x changes; the cursor keeps its current y.
			coi.R(x, f());
		}
  
		[System.Runtime.CompilerServices.SpecialName]
		protected virtual double g(){
			return coi.d();
		}
  
		[System.Runtime.CompilerServices.SpecialName]
		protected virtual double f(){
			return coi.O();
		}
  
		/// <summary>
		/// Bounds given by up to two corner points, optionally extended on every side.
		/// </summary>
		internal sealed class TdI{
			private Fc first;
			private Fc second;
			private double extension;
      
			/// <summary>
			/// Creates a new empty bound without extension.
			/// </summary>
			internal TdI(){
			}
      
			/// <summary>
			/// Copies the corner references and replaces any earlier extension rather than adding
			/// to it.
			/// </summary>
			internal TdI(Fvz.TdI rb, double extend){
				this.extension = extend;
				this.first = rb.first;
				this.second = rb.second;
			}
      
			/// <summary>
			/// Creates a bound with a single corner point.
			/// </summary>
			internal TdI(Fc fc){
				this.first = fc;
			}
      
			/// <summary>
			/// Assigns the next corner point; a point equal to the first one is ignored.
			/// </summary>
			internal void kF(Fc points){
				if (this.first == null) {
					this.first = points;
				}
				else if (Fcr.T<object, object>(this.first, points, 122, 10)) {
					return;
				}
				else if (this.second == null) {
					this.second = points;
				}
				else {
					// A bound holds at most two corners; a third distinct point is an error.
					throw new System.InvalidOperationException("RoutingBound still has two points assigned");
				}
			}
      
			/// <summary>
			/// Returns a copy of the bound which might be extended by the given value.
			/// </summary>
			internal Fvz.TdI kF(double extend){
				return new Fvz.TdI(this, extend);
			}
      
			/// <summary>
			/// Returns true if the bound has at least one point assigned.
			/// </summary>
			internal bool Q(){
				return this.first != null;
			}
      
			internal double O(){
				return this.extension;
			}
      
			internal double E(){
				return N() - t();
			}

			/// <summary>
			/// Returns the maximize border x-coordinate.
			/// </summary>
			internal double N(){
				if (this.second == null) {
					// With one corner the bound is a square of side twice the extension around
					// that point; with no extension it collapses to the point.
					return this.first.a_ + this.extension;
				}
				else {
					return Fxi.K(this.first.a_ + this.extension, this.second.a_ + this.extension, 635, '\u0277');
				}
			}
      
			/// <summary>
			/// Returns the minmize border x-coordinate.
			/// </summary>
			internal double t(){
				if (this.second == null) {
					return this.first.a_ - this.extension;
				}
				else {
					return Fec.O(this.first.a_ - this.extension, this.second.a_ - this.extension, '\u0218', 512);
				}
			}
      
			internal double X(){
				return this.z() - this.Qh();
			}
      
			/// <summary>
			/// Returns the maximize border y-coordinate.
			/// </summary>
			internal double z(){
				if (this.second == null) {
					return this.first.Q + this.extension;
				}
				else {
					return Fxi.K(this.first.Q + this.extension, this.second.Q + this.extension, 922, '\u0396');
				}
			}
      
			/// <summary>
			/// Returns the minimize border y-coordinate.
			/// </summary>
			internal double Qh(){
				if (this.second == null) {
					return this.first.Q - this.extension;
				}
				else {
					return Fec.O(this.first.Q - this.extension, this.second.Q - this.extension, '\u01D6', 462);
				}
			}
      
			internal Fc QQ(){
				return this.second;
			}
      
			internal Fc QM(){
				return this.first;
			}
      
			/// <summary>
			/// Returns true if both corner points are equal.
			/// </summary>
			/// <returns> True if both corner points are equal or equal to null. False otherwise.</returns>
			public override bool Equals(object obj){
        
				if ((object)this == obj) {
					return true;
				}
				else if (obj != null && (object)pY.W<object>(this, 889, '\u032E') == (object)bh.M<object>(obj, 292, 295)) {
					Fvz.TdI other = (Fvz.TdI)obj;
          
					// Corners are compared by position, first with first and second with second,
					// so swapped corners are not equal.
					bool test = this.first != null ? !Fcr.T<object, object>(this.first, other.first, 874, 794) : other.first != null;
					if (test) {
						return false;
					}
					else {
						test = this.second != null ? !Fcr.T<object, object>(this.second, other.second, 361, 281) : other.second != null;
						if (test) {
							return false;
						}
						else {
							return true;
						}
					}
				}
				else {
					return false;
				}
			}
      
			/// <summary>
			/// Calculates a hash code based on both corner points.
			/// </summary>
			/// <returns> hash code</returns>
			public override int GetHashCode(){
				int result = this.first != null ? Fxc.M<object>(this.first, 868, 860) : 0;
				// Combines both corners in order, matching the order-sensitive equality.
				result = 29 * result + (this.second != null ? Fxc.M<object>(this.second, 921, 929) : 0);
				return result;
			}
      
			public override string ToString(){
				object[] parts = new object[9];
				parts[0] = "RoutingBound{point0=";
				parts[1] = first;
				parts[2] = ", point1=";
				parts[3] = second;
				parts[4] = " | width=";
				parts[5] = E();
				parts[6] = ", height=";
				parts[7] = X();
				parts[8] = "}";
				return Fcu.t(parts, '\u00EE', 160);
			}
		}
    
		internal sealed class TdF : Fvz{
			private Fc target;
			private AF edgePath;
			private bool appended;
      
			internal TdF(Fxg.TLQ cookie, uM drawables, Fz edge, FxF go) : base(go){
				this.edgePath = drawables.xo(edge);
				// The edge's path is cleared here so that only the points added during routing end
				// up in it.
				this.edgePath.YA();
				this.target = Fxg.J(cookie, drawables.SU(edge));
				Fvz.TdI rb = new Fvz.TdI();
				// The path begins with a single-point bound at a copy of the target, so index 0
				// always refers to the target.
				rb.kF(new Fc(this.target.a_, this.target.Q));
				this.kT(rb);
			}
      
			internal Fc J(){
				return this.target;
			}
      
			internal void v(){
				// The cursor's points may go into the edge path only once; a second append is
				// refused.
				if (this.appended) {
					throw new System.InvalidOperationException("TargetPoints already have beend appended");
				}
				this.coi.Al();
				this.coi.AO().l(this.edgePath);
				this.appended = true;
			}
      
			public void E(){
				this.coi.R(this.target.a_, this.target.Q);
			}
      
			public void K(){
				// The cursor is moved onto the target before appending, so the target point ends
				// the edge path.
				E();
				this.v();
				this.coi.Ad();
				this.coi.Al();
			}
		}
    
		internal sealed class TdZ : Fvz{
			/// <summary>
			/// With no cursor, any alignment call on this path would fail.
			/// </summary>
			internal TdZ() : base(null){
			}
      
			internal TdZ(FxF s, FxF t) : base(t){
				// One bound spans the first object's two corners and a second bound spans the
				// other's, giving a path of exactly two bounds with the cursor bound to the second
				// object.
				Fvz.TdI rb = new Fvz.TdI();
				rb.kF(new Fc(s.y(), s.X()));
				rb.kF(new Fc(s.Q(), s.l()));
				this.kT(rb);
        
				rb = new Fvz.TdI();
				rb.kF(new Fc(t.y(), t.X()));
				rb.kF(new Fc(t.Q(), t.l()));
				this.kT(rb);
			}
		}
	}
}
