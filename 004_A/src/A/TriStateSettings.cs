/*
 * Holds five settings, each stored as a signed byte and exposed as a PAI property. Every setter
 * passes the raw number to IsValidValue, accepts only 0, 1 or 2, and throws ArgumentException
 * otherwise. The constructor seeds all five from one value through those same setters.
 */
namespace A
{
	using System;
	using ArgumentException = System.ArgumentException;

	public class TriStateSettings
	{
		/// <summary>
		/// Each field starts at 0 before the constructor runs its setters.
		/// </summary>
		private sbyte firstValue;
		private sbyte secondValue;
		private sbyte thirdValue;
		private sbyte fifthValue;
		private sbyte fourthValue;

		/// <summary>
		/// An initial value outside 0 to 2 throws at the First assignment, so no object is
		/// returned.
		/// </summary>
		public TriStateSettings(PAI initialValue)
		{
			this.First = initialValue;
			this.Second = initialValue;
			this.Third = initialValue;
			this.Fourth = initialValue;
			this.Fifth = initialValue;
		}

		public virtual PAI Second
		{
			get
			{
				return (PAI) this.secondValue;
			}
			set
			{
				if (!this.IsValidValue((sbyte) value))
				{
					throw new ArgumentException();
				}
				// Stored only after the check passes, so a rejected value leaves the previous
				// setting in place.
				this.secondValue = (sbyte) value;
			}
		}

		/// <summary>
		/// Tests the raw number rather than a named member, so any PAI value that casts to 0, 1 or
		/// 2 passes; for example, 3 returns false.
		/// </summary>
		private bool IsValidValue(sbyte value)
		{
			switch (value)
			{
			case 1:
			case 2:
			case 0:
				return true;
			}
			return false;
		}

		public virtual PAI Fifth
		{
			get
			{
				return (PAI) this.fifthValue;
			}
			set
			{
				if (!this.IsValidValue((sbyte) value))
				{
					throw new ArgumentException();
				}
				this.fifthValue = (sbyte) value;
			}
		}

		public virtual PAI Third
		{
			get
			{
				return (PAI) this.thirdValue;
			}
			set
			{
				if (!this.IsValidValue((sbyte) value))
				{
					throw new ArgumentException();
				}
				this.thirdValue = (sbyte) value;
			}
		}

		public virtual PAI Fourth
		{
			get
			{
				return (PAI) this.fourthValue;
			}
			set
			{
				if (!this.IsValidValue((sbyte) value))
				{
					throw new ArgumentException();
				}
				this.fourthValue = (sbyte) value;
			}
		}

		public virtual PAI First
		{
			get
			{
				return (PAI) this.firstValue;
			}
			set
			{
				if (!this.IsValidValue((sbyte) value))
				{
					throw new ArgumentException();
				}
				this.firstValue = (sbyte) value;
			}
		}
	}
}
