namespace A{
	/// <summary> Implements a node information layout with rectangular bounds. </summary>
	public class VQE : FQE {
        private double x;
        private double y;
		private double width;
		private double height;

		/// <summary>
		/// All bounds start at zero.
		/// </summary>
		public VQE() {}
		
		/// <summary> Copy Constructor</summary>
        public VQE(FQE layout) : this(layout.R, layout.K, layout.F, layout.V) {}
		
		/// <summary> Create a new instance from x-,y- coordinates,
		/// width and height.
		/// </summary>
        public VQE(double x, double y, double width, double height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
		
		/// <summary> Create a new instance from position and
		/// size. 
		/// </summary>
		public VQE(RY position, LY size) : this(position.S, position.P, size.S, size.P) {}
		
		/// <summary> Get x-coordinate of the top left corner. </summary>
		public virtual double R {
			get {
				return x;
			}

		}
		/// <summary> Get y-coordinate of the top left corner. </summary>
        public virtual double K {
			get {
				return y;
			}
			
		}
		/// <summary> Get width. </summary>
        public virtual double F {
			get {
				return width;
			}
			
		}
		/// <summary> Get  height. </summary>
        public virtual double V {
			get {
				return height;
			}
			
		}
		
		/// <summary> Changes position. </summary>
		public virtual void I(double x, double y) {
			this.x = x;
			this.y = y;
		}
		
		/// <summary> Changes position using the node center as reference.</summary>
		public virtual void Q(double centerX, double centerY) {
			// Uses the current size, so when changing both size and center, call Z before Q. For
			// example, width 40, height 20 and center (100, 50) give x = 80 and y = 40.
			x = centerX - width / 2;
			y = centerY - height / 2;
		}
		
		/// <summary> Changes the size.</summary>
		public virtual void Z(double width, double height) {
			this.width = width;
			this.height = height;
		}
	}
}
