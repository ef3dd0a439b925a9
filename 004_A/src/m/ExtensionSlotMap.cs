using System;

namespace m
{
	internal sealed class ExtensionSlotMap : WR 
	{
		internal int slot_;
		internal string name_;
		internal bool disposed_;
		internal BW owner_;

		internal ExtensionSlotMap(int slot, string name, BW owner) 
		{
			this.slot_ = slot;
			this.name_ = name;
			this.owner_ = owner;
		}

		public void U(object item, object value) 
		{
			try 
			{
				if (((BL)item).E.Length > this.slot_) 
				{
					((BL)item).E[this.slot_] = value;
				}
				else 
				{
					BL holder = (BL)item;
					this.owner_.I(holder, holder.E.Length, this.owner_.A);
					this.U(item, value);
				}
			} 
			catch (IndexOutOfRangeException) 
			{
				BL holder = (BL)item;
				this.owner_.I(holder, holder.E.Length, this.owner_.A);
				this.U(item, value);
			}
		}

		public object U(object item) 
		{
			try 
			{
				if (((BL)item).E.Length > this.slot_) 
				{
					return ((BL)item).E[this.slot_];
				}
				// A short array is not extended on a read; the slot reads as null.
				return null;
			} 
			catch (IndexOutOfRangeException) 
			{
				BL holder = (BL)item;
				this.owner_.I(holder, holder.E.Length, this.owner_.A);
				return null;
			}
		}

		public void O(object item, bool value) 
		{
			try 
			{
				if (((BL)item).E.Length > this.slot_) 
				{
					((BL)item).E[this.slot_] = value;
				}
				else 
				{
					BL holder = (BL)item;
					this.owner_.I(holder, holder.E.Length, this.owner_.A);
					this.O(item, value);
				}
			} 
			catch (IndexOutOfRangeException) 
			{
				BL holder = (BL)item;
				this.owner_.I(holder, holder.E.Length, this.owner_.A);
				this.O(item, value);
			}
		}

		public bool O(object item) 
		{
			try 
			{
				if (((BL)item).E.Length > this.slot_) 
				{
					object stored = ((BL)item).E[this.slot_];
					if (stored != null) 
					{
						// The stored object is unboxed as bool? and passed to Wi.p for the result.
						return Wi.p((IConvertible)(bool?)stored);
					}
					return false;
				}
				return false;
			} 
			catch (IndexOutOfRangeException) 
			{
				BL holder = (BL)item;
				this.owner_.I(holder, holder.E.Length, this.owner_.A);
				return this.O(item);
			}
		}

		public void L(object item, int value) 
		{
			try 
			{
				if (((BL)item).E.Length <= this.slot_) 
				{
					BL holder = (BL)item;
					this.owner_.I(holder, holder.E.Length, this.owner_.A);
					this.L(item, value);
				}
				else if (value < 0) 
				{
					// Negative values index NegativeValues by their magnitude. With ten entries,
					// -4 stores NegativeValues[4], while -10 falls outside the table and is stored
					// as a boxed int.
					if (value <= -NegativeValues.Length) 
					{
						((BL)item).E[this.slot_] = value;
					}
					else 
					{
						((BL)item).E[this.slot_] = NegativeValues[-value];
					}
				}
				else 
				{
					// Likewise, values from 0 up to PositiveValues.Length - 1 reuse
					// PositiveValues[value], and larger values are boxed directly.
					if (value >= PositiveValues.Length) 
					{
						((BL)item).E[this.slot_] = value;
					}
					else 
					{
						((BL)item).E[this.slot_] = PositiveValues[value];
					}
				}
			} 
			catch (IndexOutOfRangeException) 
			{
				BL holder = (BL)item;
				this.owner_.I(holder, holder.E.Length, this.owner_.A);
				this.L(item, value);
			}
		}

		public int L(object item) 
		{
			try 
			{
				if (((BL)item).E.Length > this.slot_) 
				{
					object stored = ((BL)item).E[this.slot_];
					if (stored != null) 
					{
						// Null slots and short arrays read as 0; any other stored value goes
						// through Wi.s.
						return Wi.s((IConvertible)stored);
					}
					return 0;
				}
				return 0;
			} 
			catch (IndexOutOfRangeException) 
			{
				BL holder = (BL)item;
				this.owner_.I(holder, holder.E.Length, this.owner_.A);
				return this.L(item);
			}
		}

		public void i(object item, double value) 
		{
			try 
			{
				if (((BL)item).E.Length > this.slot_) 
				{
					((BL)item).E[this.slot_] = value;
				}
				else 
				{
					BL holder = (BL)item;
					this.owner_.I(holder, holder.E.Length, this.owner_.A);
					this.i(item, value);
				}
			} 
			catch (IndexOutOfRangeException) 
			{
				BL holder = (BL)item;
				this.owner_.I(holder, holder.E.Length, this.owner_.A);
				this.i(item, value);
			}
		}

		public double i(object item) 
		{
			try 
			{
				if (((BL)item).E.Length > this.slot_) 
				{
					object stored = ((BL)item).E[this.slot_];
					if (stored != null) 
					{
						return Wi.w((IConvertible)stored);
					}
					return 0d;
				}
				return 0d;
			} 
			catch (IndexOutOfRangeException) 
			{
				BL holder = (BL)item;
				this.owner_.I(holder, holder.E.Length, this.owner_.A);
				return this.i(item);
			}
		}

		public override string ToString() 
		{
			object[] parts = new object[5];
			parts[0] = this.GetType();
			parts[1] = " : ";
			parts[2] = this.name_;
			parts[3] = " : ";
			parts[4] = this.slot_;
			return string.Concat(parts);
		}

		public bool Disposed 
		{
			get 
			{
				return this.disposed_;
			}
		}

		/// <summary>
		/// Only sets the flag; the slot and owner are left as they are, and nothing in this class
		/// checks Disposed.
		/// </summary>
		public void MarkDisposed() 
		{
			this.disposed_ = true;
		}

		internal static readonly int?[] PositiveValues = eLv.q;
		internal static readonly int?[] NegativeValues = eLv.M;
	}
}
