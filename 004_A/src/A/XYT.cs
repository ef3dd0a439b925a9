namespace A{internal interface XYT{void Z(HHX Z,OXX T,OXX Q);PTX T(HHX Z,JZX T,OXX Q,OXX V);void Q(HHX Z,OXX T,OXX Q);}}
