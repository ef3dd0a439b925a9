namespace A
{
	using System.Collections;
	using System.Collections.Generic;

	/// <summary> Provides a list-based implementation that can be enumerated and
	/// walked with a cursor.
	///  </summary>
	public class TAR : FXR, IEnumerable<VAR>
	{
		/// <summary> Creates a new empty YList instance.</summary>
		public TAR()
		{
		}

		/// <summary> Creates a new YList instance from the elements of the
		/// specified cursor.
		/// </summary>
		public TAR(IRR R)
			: base((ZY)R)
		{
		}

		/// <summary> Creates a new YList instance from the elements of the
		/// specified cursor and the specified list.
		/// </summary>
		public TAR(IRR R, BXR L)
			: base((ZY)R, L)
		{
		}

		/// <summary> Creates a new YList instance from the elements of the
		/// specified collection.
		/// </summary>
		public TAR(QE R)
			: base(R)
		{
		}

		/// <summary> Creates a new YList instance containing the elements of the
		/// specified array.
		/// </summary>
		public TAR(VAR[] R)
		{
			// Elements are appended in array order. An empty array gives an empty list, and a null
			// array throws NullReferenceException.
			for (int i = 0; i < R.Length; i++)
			{
				J(R[i]);
			}
		}

		/// <summary> Creates a list of size one containing the given element as the only
		/// element.
		/// 
		/// </summary>
		/// <param name="R">element added to this list instance
		/// </param>
		public TAR(VAR R)
		{
			J(R);
		}

		/// <summary> Creates a new YList instance containing the elements of the
		/// specified list.
		/// </summary>
		public TAR(TAR R)
			: this(R.EA())
		{
		}

		/// <summary>
		/// Each call returns a new cursor tied to this list. The copying constructor reads its
		/// source list through one of these.
		/// </summary>
		public virtual IRR EA()
		{
			return new JAR(this);
		}

		public virtual VAR HA()
		{
			// The cast throws InvalidCastException if the stored item is not a VAR.
			return (VAR) H;
		}

		public virtual VAR NA()
		{
			return (VAR) LR;
		}

		public virtual VAR XL()
		{
			return (VAR) XR();
		}

		public virtual VAR[] RL()
		{
			// The array is sized to Count so that it holds exactly the current elements.
			return (VAR[]) HR(new VAR[Count]);
		}

		public IEnumerator<VAR> GetEnumerator()
		{
			return new FRA.GRA<VAR>(YR());
		}

		internal class JAR : FXR.GXR, IRR
		{
			private readonly TAR enclosing;

			internal JAR(TAR _enclosing):base(_enclosing)
			{
				enclosing = _enclosing;
			}

			public virtual VAR IR
			{
				get
				{
					return (VAR) AR;
				}
			}

			public virtual void WR()
			{
				P();
				if (!Q)
					XR();
			}

			public virtual void MR()
			{
				H();
				if (!Q)
					RR();
			}
		}
	}
}
