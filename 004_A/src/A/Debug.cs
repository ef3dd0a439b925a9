/*
 * Writes diagnostic text to standard output or standard error. Output is filtered either by a
 * numeric level compared with L or by whether an object's full type name starts with one of the
 * colon-separated prefixes in s_debugIDs. The V overloads print and then throw, and exception
 * values are passed to MAC.S together with the error stream.
 */
namespace A{using System;public class HDC
{private const bool useJDrawConsole=false;public static readonly int
L;public HDC(){}private static string s_debugIDs=null;public static
void T(int level,string line){if(L>=level){System.Console.Out.
WriteLine(line);}}public static void T(object val){System.Console.Error
.WriteLine(val);if(val is System.Exception){MAC.S((System.Exception)
val,System.Console.Error);}}public static void R(object val){System.
Console.Error.Write(val);}public static void T(object obj,object val){
if(HDC.K(obj)){System.Console.Error.WriteLine(obj.GetType().
FullName+" : "+val);}}public static void T(object obj,int level,object
val){if(HDC.L>=level&&HDC.K(obj)){System.Console.Error.
WriteLine(obj.GetType().FullName+" : "+val);}}public static void R(
object obj,object val){if(HDC.K(obj)){System.Console.Error.Write(
obj.GetType().FullName+" : "+val);}}public static bool K(object obj)
{string classname=obj.GetType().FullName;return HDC.F(classname);}
/// <summary>
/// Walks the colon-separated list with p at the previous colon and n at the next. For "A.X:B" the
/// first pass has p=-1, n=3 and len=3, and the tail after the last colon gets len=1. Empty pieces
/// are skipped because an empty prefix would match every name.
/// </summary>
public static bool F(string className){string debugIDs=s_debugIDs;if(
debugIDs==null){return false;}int p=-1;int n=debugIDs.IndexOf(':',p+1);
for(;n>p;p=n,n=debugIDs.IndexOf(':',p+1)){int len=n-p-1;string id=
MAC.S(debugIDs,p+1,n);if(len>0&&className.StartsWith(id)){return true;}
else{continue;}}{int len=debugIDs.Length-p-1;if(len>0){string id=MAC.S(
debugIDs,p+1,debugIDs.Length);if(className.StartsWith(id)){return true;
}}}return false;}public
static void V(object obj,object val){System.Console.Error.WriteLine(obj.
GetType().FullName+" : "+val);throw new System.Exception(obj.GetType().
FullName+" : "+val);}public static void V(object val){System.Console.
Error.WriteLine("FATAL: "+val);throw new System.Exception("FATAL: "+
val);}public static void R(int level,string line){if(L<level){
return;}System.Console.Out.Write(line);}public static void I(System.
Exception val){MAC.S(val,System.Console.Error);}public static void I(){
I(new System.Exception());}}}
