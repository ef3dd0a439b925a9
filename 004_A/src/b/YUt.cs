namespace b
{
  /// <summary>
  /// Computes the force from a reference point of the layout and the position of the node.
  /// </summary>
	internal sealed class YUt : Ybz
	{

		public Ybt bb(Ybd nodeState,YbG parameters,Ybs forces)
		{
			Ybt pn = parameters.d().dj();
			// The force is the difference between the reference point of the layout and the node
			// position, written into the given result vector.
			pn.RL(nodeState.h0(), forces);
			return forces;
		}
	}
}
