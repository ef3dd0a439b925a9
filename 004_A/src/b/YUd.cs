namespace b
{
	/// <summary>
	/// Looks up the layout state of a node or an edge.
	/// </summary>
	internal sealed class YUd : YLV
	{

		public override Ybk.FxP Rj(Ybk layout,object obj)
		{
			// The object must be a node; any other type makes the cast throw.
			return layout.kI((RL) obj);
		}

		public override Ybk.FxI RW(Ybk layout,object obj)
		{
			// The object must be an edge; any other type makes the cast throw.
			return layout.kI((Yh) obj);
		}

	}
}
