/*
 * Stores five XRE values as sbyte fields, and each setter accepts only underlying values 0, 1 or
 * 2, throwing ArgumentException otherwise. Getters cast the stored value back without checking.
 */
using A;

namespace A
{

	public class JAE
	{
		private sbyte zValue;

		private sbyte kValue;

		private sbyte vValue;

		private sbyte fValue;

		private sbyte iValue;

		public virtual XRE K
		{
			get
			{
				return (XRE)this.kValue;
			}
			set
			{
				if (!this.IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				this.kValue = (sbyte)value;
			}
		}

		/// <summary>
		/// Accepts only 0, 1 and 2; any other underlying value, such as 3 or -1, makes the calling
		/// setter throw before its field changes.
		/// </summary>
		private bool IsValid(sbyte value)
		{
			return value == 0 || value == 1 || value == 2;
		}

		/// <summary>
		/// Assigns S to all five properties through their setters, so a single out-of-range S
		/// throws and no object is created.
		/// </summary>
		public JAE(XRE S)
		{
			this.Z = S;
			this.K = S;
			this.V = S;
			this.I = S;
			this.F = S;
		}

		public virtual XRE F
		{
			get
			{
				return (XRE)this.fValue;
			}
			set
			{
				if (!this.IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				this.fValue = (sbyte)value;
			}
		}

		public virtual XRE V
		{
			get
			{
				return (XRE)this.vValue;
			}
			set
			{
				if (!this.IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				this.vValue = (sbyte)value;
			}
		}

		public virtual XRE I
		{
			get
			{
				return (XRE)this.iValue;
			}
			set
			{
				if (!this.IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				this.iValue = (sbyte)value;
			}
		}

		public virtual XRE Z
		{
			get
			{
				return (XRE)this.zValue;
			}
			set
			{
				if (!this.IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				this.zValue = (sbyte)value;
			}
		}
	}
}
