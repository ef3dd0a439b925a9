/*
 * Int flags enum of eight single bits; P is 255, the OR of all eight.
 */
namespace A {
using System;
[Flags]public enum SJX:int{Z=1,T=4,Q=8,V=2,R=16,I=32,F=64,D=128,P=255}}
