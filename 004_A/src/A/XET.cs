/*
 * Internal interface where R, D and P return doubles for another XET, and F takes an XET and a
 * TET.
 */
namespace A{
internal interface XET{double R(XET Z);
double I();TET F(XET Z,TET T);double D(XET Z);double P(XET Z);double H();double J();double O();bool G();}}
