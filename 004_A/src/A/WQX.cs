/*
 * Public interface pairing a bool query, RC, with a void action, QC, each taking an HHX.
 */
namespace A {
public interface WQX{bool RC(HHX Z);void QC(HHX Z);}}
