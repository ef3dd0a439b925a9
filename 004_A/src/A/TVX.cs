/*
 * Public interface with method YP plus five write-only properties: one OXX and four doubles.
 */
namespace A {
public interface TVX{void YP(HHX Z,ETX[]T,ZXX Q);OXX IP{set;}double NP{set;}double FP{set;}double CP{set;}double MN{set;}}}
