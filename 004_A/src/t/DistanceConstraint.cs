/*
 * Immutable record of a length between a source and a target in one direction, with a weight.
 * InsetsConstraintStage creates these with weight 1 for Right and Down.
 */
namespace T
{
	/// <summary>
	/// A minimum distance between two edges in a given direction.
	/// </summary>
	internal sealed class DistanceConstraint
	{
		private fU source;
		private fU target;
		private int length;
		private int weight;
		/// <summary>
		/// Any Direction is accepted, Undefined included, and nothing here checks it.
		/// </summary>
		private Direction direction;

		public DistanceConstraint(fU source, fU target, int length, int weight, Direction direction)
		{
			this.source = source;
			this.target = target;
			this.length = length;
			this.weight = weight;
			this.direction = direction;
		}

		public fU Source
		{
			get
			{
				return source;
			}
		}

		public fU Target
		{
			get
			{
				return target;
			}
		}

		public int Length
		{
			get
			{
				return length;
			}
		}

		public int Weight
		{
			get
			{
				return weight;
			}
		}

		public Direction Direction
		{
			get
			{
				return direction;
			}
		}
	}
}
