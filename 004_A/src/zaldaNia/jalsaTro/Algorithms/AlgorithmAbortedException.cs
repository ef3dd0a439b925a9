/*
 * Serializable exception that carries only a message, which is empty when no message is given.
 */
using System;

namespace zaldaNia.jalsaTro.Algorithms{
[Serializable]
public class AlgorithmAbortedException : System.Exception{

public AlgorithmAbortedException(string  S):base(S){}

public AlgorithmAbortedException():this(string.Empty){}

}//class
}//namespace
