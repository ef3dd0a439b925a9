/*
 * Holds layout settings: four per-index values that start at 0.5, a ratio limited to 0 through 1,
 * a mode stored as sbyte with values 0 to 3 and default 2, and an unchecked leeway factor (default
 * 0) and margin (default 5).
 */
using System;

namespace A
{
	public class RAE
	{
        private double[] _values;
        private double _leewayFactor;
        private double _ratio = 0.5d;
        private sbyte _mode = 2;
        private double _margin = 5d;
	    public RAE()
            : base()
        {
			_values = new double[] {0.5,0.5,0.5,0.5};
		}
		
		/// <summary>
		/// index must be 0 to 3; any other index throws IndexOutOfRangeException.
		/// </summary>
		public virtual void K(int index, double value)
		{
			_values[index] = value;
		}
		
        /// <summary>
        /// Write-only: sets all four indexed values to the same number through K.
        /// </summary>
        public virtual double F
        {
            set
            {
                for (int i = 0; i < 4; i++)
                {
                    K(i, value);
                }
            }
        }
		
		public virtual double V(int index)
		{
			return _values[index];
		}
		
		public virtual double I
		{
            get
            {
                return _ratio;
            }
            set
            {
                // Both bounds are inclusive, so 0 and 1 are accepted.
                if ((value < 0.0) || (value > 1))
                {
                    throw new ArgumentException();
                }
                _ratio = value;
            }
		}
		
		public virtual WRE Z
		{
            get
            {
                return (WRE)_mode;
            }
            set
            {
                // The value is cast to sbyte before the range check, and only 0 to 3 pass.
                if ((sbyte)value < 0 || (sbyte)value > 3)
                {
                    throw new ArgumentException();
                }
                _mode = (sbyte)value;
            }
		}
		
        public virtual double Q
        {
            get
            {
                return _leewayFactor;
            }
            // No range check is made on this value.
            set
            {
                _leewayFactor = value;
            }
        }

        public virtual double M
        {
            get
            {
                return _margin;
            }
            set
            {
                _margin = value;
            }
        }
    } 
}
