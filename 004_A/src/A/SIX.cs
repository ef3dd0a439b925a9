/*
 * Public interface with one void method, OT, taking HHX, TDX, XDX and WBX.
 */
namespace A {
public interface SIX{void OT(HHX Z,TDX T,XDX Q,WBX V);}}
