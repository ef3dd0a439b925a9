/*
 * Holds five settings of type XSN, each stored as an sbyte and kept only when its value is 0, 1 or
 * 2. The constructor passes one value through all five setters, so an out-of-range value makes
 * construction throw ArgumentException.
 */
namespace A
{
	public class PolicySet
	{
		private sbyte first;

		private sbyte second;

		private sbyte third;

		private sbyte fifth;

		private sbyte fourth;

		public PolicySet(XSN value)
		{
			First = value;
			Second = value;
			Third = value;
			Fourth = value;
			Fifth = value;
		}

		public virtual XSN Second
		{
			get
			{
				return (XSN)second;
			}
			set
			{
				// The check runs on the sbyte cast, and the field then stores that same cast, so
				// getters return only 0, 1 or 2.
				if (!IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				second = (sbyte)value;
			}
		}

		/// <summary>
		/// Negatives and 3 upward fail; passing 3 to any setter throws.
		/// </summary>
		private bool IsValid(sbyte value)
		{
			return value == 0 || value == 1 || value == 2;
		}

		public virtual XSN Fifth
		{
			get
			{
				return (XSN)fifth;
			}
			set
			{
				if (!IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				fifth = (sbyte)value;
			}
		}

		public virtual XSN Third
		{
			get
			{
				return (XSN)third;
			}
			set
			{
				if (!IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				third = (sbyte)value;
			}
		}

		public virtual XSN Fourth
		{
			get
			{
				return (XSN)fourth;
			}
			set
			{
				if (!IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				fourth = (sbyte)value;
			}
		}

		public virtual XSN First
		{
			get
			{
				return (XSN)first;
			}
			set
			{
				if (!IsValid((sbyte)value))
				{
					throw new System.ArgumentException();
				}
				first = (sbyte)value;
			}
		}
	}
}
