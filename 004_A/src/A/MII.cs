namespace A {
public class MII
{

	//~ Methods ------------------------------------------------------------------
	
	public static int R(zaldaNia.jalsaTro.Algorithms.Graph R, GRI I, GRI P, GRI V, GRI Q, PII S, JII D)
	{
		VVP solver = new VVP();
		int result = solver.R(R, I, P, V, Q, S, D);
		return result;
	}

	/// <summary>
	/// Runs the computation with a temporary node map that is released afterwards.
	/// </summary>
	public static int R(zaldaNia.jalsaTro.Algorithms.Graph R, GRI I, GRI P, GRI V, PII Q, JII S)
	{
		// The node map from RV goes back through PV after the solver returns. It is passed as the
		// first GRI argument of the seven-argument overload.
		PII map = R.RV();
		int result = MII.R(R, (GRI) map, I, P, V, Q, S);
		R.PV(map);
		return result;
	}
	
	public static int R(zaldaNia.jalsaTro.Algorithms.Graph R, EPI I, EPI P, GRI V, GRI Q, PII S, JII D)
	{
		VVP solver = new VVP();
		int result = solver.R(R, I, P, V, Q, S, D);
		return result;
	}
	
	public static int I(zaldaNia.jalsaTro.Algorithms.Graph R, EPI I, EPI P, GRI V, PII Q)
	{
		IVP solver = new IVP();
		int result = solver.R(R, I, P, V, Q);
		return result;
	}
	
	public static int P(zaldaNia.jalsaTro.Algorithms.Graph R, EPI I, EPI P, GRI V, PII Q, JII S)
	{
		int result = MII.I(R, I, P, V, Q);
		// After solving, this marks in S every node that V reaches from I.
		MII.V(I, V, Q, S);
		return result;
	}
	
	/// <summary>
	/// Marks the given node and, recursively, every unmarked node reached over
	/// an out edge whose first value exceeds its second value, or over an in
	/// edge whose second value is positive.
	/// </summary>
	private static void V(EPI R, GRI I, GRI P, JII V)
	{
		// Marking before recursing stops cycles. The recursion depth can reach the number of
		// nodes.
		V.F(R, true);
		WRI outEdge = R.EI;
		while (outEdge != null)
		{
			if (!V.W(outEdge.K) && I.T(outEdge) - P.T(outEdge) > 0)
			{
				MII.V(outEdge.K, I, P, V);
			}
			outEdge = outEdge.PI;
		}
		for (WRI inEdge = R.HI; inEdge != null; inEdge = inEdge.VI)
		{
			if (!V.W(inEdge.U) && P.T(inEdge) > 0)
			{
				MII.V(inEdge.U, I, P, V);
			}
		}
	}
}
}
