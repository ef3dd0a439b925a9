/*
 * Declares per-node operations that take a double, a cHS vector or an x and y pair, and an edge
 * operation Xc. It also declares element operations Dl and DP, two bool queries, and lookups by
 * key that return cHg.Dez or cHg.Dey.
 */
namespace k
{
	internal interface cXO
	{
		void Dy(cXr value);
		void Dl(cHe element);
		bool XT();
		void DP(cHe element);
		bool Xq();
		void Xc(Hd edge, double value);
		void XI(Hg node, double value);
		void XV(Hg node, double value);
		void Xr(Hg node, double value);
		void XG(Hg node, double value);
		void XD(Hg node, double value);
		void Xb(Hg node, double value);
		void Xh(Hg node, cHS vector);
		void Ky(Hg node, double x, double y);
		void DF(Hg node);
		
		cHg.Dez XT(cHg group, object key);
		
		cHg.Dey Xq(cHg group, object key);
	}
}
