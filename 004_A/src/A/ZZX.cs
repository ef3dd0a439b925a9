/*
 * Public interface where VX and RX return UL, NX returns a ZXX, and FX exposes an object array.
 */
namespace A {
public interface ZZX{UL VX();UL RX();object YX(object Z);object IX(object Z);ZXX NX(object Z);object[]FX{get;}}}
