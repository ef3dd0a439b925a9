/*
 * Internal extension of ZXX with void methods pairing an ATQ with an object, bool, double or int.
 */
namespace A{
internal interface ZQQ:ZXX{void XX(ATQ Z,object T);void TX(ATQ Z,bool T);
void QX(ATQ Z,double T);void VX(ATQ Z,int T);}}
