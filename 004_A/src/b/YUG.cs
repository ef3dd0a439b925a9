namespace b
{

	/// <summary>
	/// Produces a random force whose components each lie between -1 and 1.
	/// </summary>
	internal sealed class YUG : Ybz
	{

        public Ybt bb(Ybd nodeState,YbG params2,Ybs result)
		{
            // Each call draws three independent values from the random source of the parameters,
            // so the jitter changes on every step and fills the given result vector in place.
            result.bG(params2.j().J(-1, 1), params2.j().J(-1, 1), params2.j().J(-1, 1));
			return result;
		}
	}
}
