/*
 * Passes the node's h0() position and result to context.d().dj().Cv.
 */
namespace k
{
	internal sealed class cTf : cNi
	{
		public cNf vv(cNl node, cND context, cNA result)
		{
			cNf center = context.d().dj();
			center.Cv(node.h0(), result);
			return result;
		}
		public cTf() : base()
		{
		}
	}
}
