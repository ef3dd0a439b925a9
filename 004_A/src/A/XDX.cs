/*
 * Public interface in which V maps a PTX to an LBX and Q maps a JZX to a KBX.
 */
namespace A {
public interface XDX{LBX V(PTX Z);KBX Q(JZX Z);}}
