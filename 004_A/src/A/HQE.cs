/*
 * Stores a label's oriented bounds, its axis-parallel box and a parameter object; setting either
 * bounds property rebuilds the other, so both always describe the last value assigned.
 */
namespace A
{
	public class HQE : TQE
	{
		private TY orientedBounds;
		private AY bounds;
		private object parameter;

		public HQE()
		{
		}

		/// <summary>
		/// Returns the bounding box.
		/// </summary>
		public virtual TY K
		{
			get
			{
				return orientedBounds;
			}
			set
			{
				orientedBounds = value;
				bounds = value.U;
			}
		}

		public virtual AY R
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
				orientedBounds = new TY(value);
			}
		}

		public virtual object F
		{
			get
			{
				return parameter;
			}
			set
			{
				parameter = value;
			}
		}
	}
}
