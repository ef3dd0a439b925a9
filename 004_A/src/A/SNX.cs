/*
 * Public interface with one void method, V, taking the same parameter list as SIX.OT.
 */
namespace A {
public interface SNX{void V(HHX Z,TDX T,XDX Q,WBX V);}}
