/*
 * Holds an integer key, a VCE owner and a set of double attributes for one entry, and orders
 * entries by key alone. Setters check ranges: J, H and U reject negatives, EE must lie between 0
 * and 1, and O, G, W and BE accept any value.
 */
using System;

namespace A
{
	public class LCE : System.IComparable
	{
		private VCE owner;
		private double jValue, hValue, uValue, oValue, beValue, eeValue, gValue, wValue;
		private int key;
		private bool seValue;
		//
		// Constructors:
		// 
		internal LCE(int key, VCE owner)
		{
			this.key = key;
			this.owner = owner;
			// SE starts true; every double attribute starts at the field default of zero.
			seValue = true;
		}

		public virtual int M
		{
			get
			{
				return key;
			}
		}

		/// <summary>
		/// Changing the key changes how this entry compares, but a sorted structure that already
		/// holds it is not reordered by this call.
		/// </summary>
		internal virtual void D(int S)
		{
			key = S;
		}

		public virtual int CompareTo(object o)
		{
			// A non-LCE argument throws InvalidCastException and null throws
			// NullReferenceException. Equal keys compare as 0 even though Equals stays
			// reference-based.
			int z1 = ((LCE) o).key;
			
			if (key < z1)
			{
				return -1;
			}
			
			if (key > z1)
			{
				return 1;
			}
			
			return 0;
		}

		public virtual double J
		{
			get
			{
				return jValue;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException();
				}
				jValue = value;
			}
		}

		public virtual double H
		{
			get
			{
				return hValue;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException();
				}
				hValue = value;
			}
		}


		public virtual double U
		{
			get
			{
				return uValue;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException();
				}
				uValue = value;
			}
		}

		public virtual double O
		{
			get
			{
				return oValue;
			}
			set
			{
				oValue = value;
			}
		}


		public virtual double G
		{
			get
			{
				return gValue;
			}
			set
			{
				gValue = value;
			}
		}

		public virtual double W
		{
			get
			{
				return wValue;
			}
			set
			{
				wValue = value;
			}
		}


		public virtual double BE
		{
			get
			{
				return beValue;
			}
			set
			{
				beValue = value;
			}
		}

		public virtual double EE
		{
			get
			{
				return eeValue;
			}
			set
			{
				if (value < 0.0 || value > 1.0)
				{
					throw new System.ArgumentException();
				}
				eeValue = value;
			}
		}


		public virtual bool SE
		{
			get
			{
				return seValue;
			}
			set
			{
				seValue = value;
			}
		}
	}
}
