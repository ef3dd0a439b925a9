/*
 * Internal interface where D, P and H each take an XXT and return an XXT, and S returns a double.
 */
namespace A{
internal interface XXT{XXT D(XXT Z);
XXT P(XXT Z);XXT H(XXT Z);int J();XXT O();int G(object Z);double S();}}
