/*
 * Internal contract whose L, W and F each take another YOU and return a YOU, alongside int, double
 * and object-taking queries.
 */
namespace A {
internal interface YOU {
	YOU L(YOU U);
	YOU W(YOU U);
	YOU F(YOU U);
	int Z();
	YOU P();
	int D(object U);
	double M();
}
}
