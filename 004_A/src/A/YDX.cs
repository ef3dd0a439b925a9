namespace A{
public interface YDX{object Q{get;}void V();RDX R(object Z,object T);RDX R(object Z,object T,int Q);RDX R(object Z,object T,int Q,int V);RDX I(object Z,
object T);RDX I(object Z,object T,int Q);RDX I(object Z,object T,int Q,int V);RDX F(object Z,object T);RDX D(object Z);RDX P(object Z);void H(object Z);}}
