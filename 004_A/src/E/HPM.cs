namespace E
{
	public partial class HPM : HCy
	{
		private bool placeOnTop = true;
		private double verticalDistance = 20.0;
		private double horizontalDistance = 20.0;

		///Creates a new instance.
		public HPM() : this(HCy.pKm.O)
		{
		}

		///Creates a new instance with the given mode.
		public HPM(HCy.pKm mode)
			: base(mode)
		{
		}

		/// Gets or sets the vertical distance between children.
		public virtual double J
		{
			get
			{
				return verticalDistance;
			}
			set
			{
				verticalDistance = value;
			}
		}

		/// Gets or sets the horizontal distance between children.
		public virtual double Q
		{
			get
			{
				return horizontalDistance;
			}
			set
			{
				horizontalDistance = value;
			}
		}

		///
		public override double E
		{
			set
			{
				base.E = value;
				// Setting the general spacing overwrites both the vertical and the horizontal
				// distance.
				J = value;
				Q = value;
			}
		}

		///
		protected override yT WH(SN node)
		{
			throw new System.InvalidOperationException("Should not be called");
		}

		public virtual bool B
		{
			get
			{
				return placeOnTop;
			}
			set
			{
				placeOnTop = value;
			}
		}

		/// Creates a comparator for ordering child nodes.
		public override System.Collections.IComparer Ic()
		{
			return new ChildComparer(this);
		}

		public static readonly object U = "y.layout.tree.LeftRightPlacer.LEFT_RIGHT_DPKEY";

		private sealed partial class ChildComparer : System.Collections.IComparer
		{
			private readonly HPM owner;
			public ChildComparer(HPM owner)
			{
				this.owner = owner;
			}
		}

		public sealed partial class pcz : oS
		{
			private HF provider;
			public pcz(HF provider)
			{
				this.provider = provider;
			}
		}
	}
}
