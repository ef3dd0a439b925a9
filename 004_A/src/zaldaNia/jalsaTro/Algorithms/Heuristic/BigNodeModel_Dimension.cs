using System;

using m;

namespace zaldaNia.jalsaTro.Algorithms.Heuristic {
	// A tiny helper class used by BigNodeModel.
	internal sealed class BigNodeModel_Dimension : System.ICloneable {

		// The width of this tuple.
		public int Width; 
		// The height of this tuple.
		public int Height; 

		internal static byte[] Table;

        /**
         * Initialize this instance with default values.
         */
        public BigNodeModel_Dimension() : this(0, 0) {}

        /**
         * Initialize this instance using the specified values.
         * @param w the initial width.
         * @param h the initial height.
         */
        public BigNodeModel_Dimension(int w, int h) {
            Width = w;
            Height = h;
        }

        /**
         * Getter for property height.
         * @return Value of property height.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public int GetHeight() {
            return this.Height;
        }
        
        /**
         * Get the width of this dimension.
         * @return the width of this dimension.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public int GetWidth() {
            return Width;
        }

        // Returns a copy of this instance.
        // @return a copy of this instance.
        [System.Runtime.CompilerServices.SpecialName]
        public BigNodeModel_Dimension Copy() {
            return new BigNodeModel_Dimension(Width, Height);
        }
        
        
        /**
         * Copy the specified tuple into this one.
         * @param x the tuple to copy from.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public void CopyFrom(BigNodeModel_Dimension x) {
            Width = x.GetWidth();
            Height = x.GetHeight();
        }
        
        /**
         * Set the width and height of this dimension.
         * @param w the new width.
         * @param h the new height.
         */
        public void SetSize(int w, int h) {
            Width = w;
            Height = h;
        }
        
        /**
         * Set the width and the height of this dimension.
         * @param w the new width.
         * @param h the new height.
         */
        public void SetSize(double w, double h) {
            Width  = Wi.yE(w);
            Height = Wi.yE(h);
        }

		// Returns the hashcode of this instance.
		// @ return the hashcode of this instance.
		public override int GetHashCode() {
			// Example: width 2, height 1 gives 37*(37*23+2)+1 = 31562.
			int f = 23;
			f = 37 * f + Width;
			f = 37 * f + Height;
			return f;
		}

		// Returns if this and the specified instance are equals.
		public override bool Equals(Object f) {
			// Equal when the other object is a BigNodeModel_Dimension with the same width and
			// height, matching GetHashCode.
			if (f == this)
				return true;
			if (!(f is BigNodeModel_Dimension))
				return false;
			BigNodeModel_Dimension g = (BigNodeModel_Dimension)f;
			if (g.GetWidth() != Width)
				return false;
			return (g.GetHeight() == Height);
		}

		// Returns the string representation of this instance.
		public override String ToString() {
			return (this.GetType().FullName+"[width="+Width+",height="+Height+"]");
		}
		
		// Returns a copy of this instance.
		public Object Clone() {
			// Same values as Copy, typed as Object for ICloneable.
			return new BigNodeModel_Dimension(this.GetWidth(),this.GetHeight());
		}
	};
};
