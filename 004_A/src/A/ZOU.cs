/*
 * Internal contract over OOU values: H and L read a double from one, F builds one from two
 * doubles, W and Z convert to and from OZ, several methods supply non-generic IComparer instances,
 * and others test or compare three OOU values at once.
 */
using System.Collections;

namespace A {
internal interface ZOU {
	double H(OOU U);
	double L(OOU U);
	OZ W(OOU U);
	OOU F(double U, double G);
	OOU Z(OZ U);
	IComparer P();
	IComparer D();
	IComparer M();
	int O(OOU U, OOU G, OOU T);
	int J(VOU U, OOU G);
	bool V(OOU U, OOU G, OOU T);
	bool K(OOU U, OOU G, OOU T);
	bool I(OOU U, OOU G, OOU T);
	VOU XU(OOU U, OOU G);
	IComparer UU();
	bool GU(OOU[] U, OOU G);
}
}
