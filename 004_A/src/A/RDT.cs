/*
 * Internal interface made mostly of void operations that pair a PTX with a double. It adds two
 * bool queries, M and L, and two builders returning nested LPT types.
 */
namespace A{
internal interface RDT{void G(HET Z);void S(JDT Z);bool M();void U(JDT Z);bool L();void K(JZX Z,double T);void W(PTX Z,double T);
void ZX(PTX Z,double T);void XX(PTX Z,double T);void TX(PTX Z,double T);void QX(PTX Z,double T);void VX(PTX Z,double T);void RX(PTX Z,XET T);void YX(PTX Z,
double T,double Q);void IX(PTX Z);LPT.MPT NX(LPT Z,object T);LPT.UPT FX(LPT Z,object T);}}
