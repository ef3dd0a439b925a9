namespace A
{
	/// <summary>
	/// This class represents a node of a doubly-linked list.
	/// </summary>
	public class CMM
	{
		internal CMM M;
		internal CMM L;
		/// <summary>
		/// The user object is stored as given and may be null.
		/// </summary>
		internal object O;

        internal CMM(object obj)
		{
			O = obj;
		}

		/// <summary>
		/// Return the predecessor in linked list.
		/// </summary>
		/// <returns>    previous node in linked list or null. </returns>
		public virtual CMM T()
		{
			return M;
		}
		/// <returns>the next node in linked list. </returns>
		public virtual CMM S()
		{
			return L;
		}

		/// <returns> the user object from the respective node. </returns>
		public virtual object U
		{
			get
			{
				return O;
			}
			set
			{
				this.O = value;
			}
		}	
	}
}
