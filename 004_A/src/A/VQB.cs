/*
 * IC takes a Graph, two DBCs, four MCCs, two ZCBs and an int, and returns an int.
 */
namespace A
{
	internal interface VQB
	{
		int IC(zaldaNia.jalsaTro.Algorithms.Graph G, DBC M, DBC I,
			MCC P, MCC U, int R,
			ZCB L, ZCB H, MCC S, MCC D);
	}
}
