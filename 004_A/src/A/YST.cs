/*
 * Internal interface of four void methods pairing a JZX with arrays of JZX or ATQ.
 */
namespace A{
internal interface YST{void ZX(JZX Z,JZX[]T);void XX(JZX[]Z,JZX T);void TX(JZX Z,ATQ[]T,ATQ[]Q);void QX(JZX Z,ATQ[]T,ATQ[]Q);}}
