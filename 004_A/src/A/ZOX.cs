/*
 * Int flags with nine single bits. H is T|R (2+16=18), O is Z through I (63), G is F|D|P (448),
 * and J equals D.
 */
namespace A {
using System;
[Flags]public enum ZOX:int{Z=1,T=2,Q=4,V=8,R=16,I=32,F=64,D=128,P=256,H=18,J=128,O=63,G=448}}
