using System;
using System.IO;
namespace l{public static class Fxi{public static un Q(){return new uh();}public static un y(un t){return new uh(t);}public static un J(){return new YA();}public static un H(un t){return new YA(t);}public static un N(){return new Fui();}public static un P(un t){return new Fui(t);}
internal static bool S<T0>(T0 value,short first,short second)where T0:class{
switch((second^first)-109){
case 0:return string.IsNullOrEmpty((string)(object)value);
case 1:return File.Exists((string)(object)value);
default:return true;}}
internal static double K(double first,double second,short selector,char key){
if((selector^key)-12==0){return Math.Max(first,second);}
return 0.8109704375557941;}
}}
