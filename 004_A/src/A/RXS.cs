namespace A
{
	/// <summary>
	/// Holds the port orientation requirements for one group, with keys that mark source and target
	/// group nodes.
	/// </summary>
	internal class RXS
	{
		public const bool bir = true;

		public const bool bis = false;

		public const short bit = 0;

		public const short biu = 1;

		public const short biv = 1;

		public const short biw = 2;

		public const short bix = 1;

		public const short biy = 2;

		public const short I = 0;

		public const short Z = 1;

		/// <summary>
		/// Data provider key that determines that the value is put on the node that represents
		/// the source group.
		/// </summary>
		public static readonly object Q = "yext.layout.orthogonal.mixed.Group.SOURCE_GROUP_KEY";

		/// <summary>
		/// Data provider key that determines that the value is put on the node that represents
		/// the target group.
		/// </summary>
		public static readonly object M = "yext.layout.orthogonal.mixed.Group.TARGET_GROUP_KEY";

		private short requiredOrientation;

		private short portOrientation;

		private short outputOrientation;

		private short sectionalOrientation;

		private bool edgesSatisfied;

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short V()
		{
			return this.requiredOrientation;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short P()
		{
			return this.portOrientation;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short L()
		{
			return this.outputOrientation;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool F()
		{
			return this.edgesSatisfied;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short K()
		{
			return this.sectionalOrientation;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool R()
		{
			// True for every port orientation except 2.
			return this.portOrientation != 2;
		}

		public virtual bool S()
		{
			// True only when the required orientation is exactly 1.
			return this.requiredOrientation == 1;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool T()
		{
			// True only when the output orientation is exactly 2.
			return this.outputOrientation == 2;
		}

		/// <summary>
		/// Creates a new Group instance that describes the various orthogonal
		/// layout requirements to this group.
		/// </summary>
		public RXS(short required_port_orientation, short port_orientation, short port_output_orientation, bool edges_satisfied, short port_sectional_orientation)
		{
			this.requiredOrientation = required_port_orientation;
			this.portOrientation = port_orientation;
			this.outputOrientation = port_output_orientation;
			this.edgesSatisfied = edges_satisfied;
			this.sectionalOrientation = port_sectional_orientation;
		}
	}
}
