using System;
namespace A{
	public class FUK
	{
		/// <summary>
		/// Each field holds one orientation's direction as its raw sbyte code; the setters keep it
		/// to 0, 1 or 2.
		/// </summary>
		private sbyte hDirection;
		private sbyte fDirection;
		private sbyte tDirection;
		private sbyte sDirection;
		private sbyte lDirection;

		/// <summary> Creates a new instance of this container with the given default 
		/// initialization. 
		/// </summary>
		/// <param name="defaultValue">the default traversal direction of all orientations
		/// </param>
		public FUK(ACK defaultValue)
		{
			// Every orientation goes through its validating setter, so an invalid default throws
			// here before any field is left half set.
			H = defaultValue;
			F = defaultValue;
			T = defaultValue;
			L = defaultValue;
			S = defaultValue;
		}
		
		public virtual ACK F
		{
			get
			{
				return (ACK) fDirection;
			}
			
			set
			{
				// The value is narrowed to sbyte before the check, so a code outside the sbyte
				// range can wrap and is judged by its wrapped value.
				if (!IsValidDirection((sbyte) value))
				{
					throw new System.ArgumentException();
				}
				fDirection = (sbyte) value;
			}
			
		}
		/// <summary> Returns whether the given value can be used as a direction.</summary>
		/// <param name="direction">the value to test</param>
		/// <returns> whether direction can be used as a direction.
		/// </returns>
		private bool IsValidDirection(sbyte direction)
		{
			// Only 0, 1 and 2 pass; any other code returns false.
			if (direction != 1)
			{
				if (direction != 0)
				{
					return direction == 2;
				}
			}
			return true;
		}
		public virtual ACK S
		{
			get
			{
				return (ACK) sDirection;
			}
			
			set
			{
				if (!IsValidDirection((sbyte) value))
				{
					throw new System.ArgumentException();
				}
				sDirection = (sbyte) value;
			}
			
		}
		public virtual ACK T
		{
			get
			{
				return (ACK) tDirection;
			}
			
			set
			{
				if (!IsValidDirection((sbyte) value))
				{
					throw new System.ArgumentException();
				}
				tDirection = (sbyte) value;
			}
			
		}
		public virtual ACK L
		{
			get
			{
				return (ACK) lDirection;
			}
			
			set
			{
				if (!IsValidDirection((sbyte) value))
				{
					throw new System.ArgumentException();
				}
				lDirection = (sbyte) value;
			}
			
		}
		public virtual ACK H
		{
			get
			{
				return (ACK) hDirection;
			}
			
			set
			{
				if (!IsValidDirection((sbyte) value))
				{
					throw new System.ArgumentException();
				}
				hDirection = (sbyte) value;
			}
			
		}
	}
}
