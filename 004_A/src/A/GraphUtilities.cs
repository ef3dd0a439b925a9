/*
 * Maps graph nodes or edges to object, double, int and bool values through the IEE, XBE and WBE
 * interfaces. The array maps index plain arrays by the element's U and handle only the value types
 * whose arrays were supplied, while MapAdapter stores boxed values in an IVC. BJC, SJC, NJC and
 * LJC keep one entry object per key in a delegated accessor/modifier pair. Each entry carries a
 * stamp, so VE can change the default for every key at once by bumping a generation counter
 * instead of visiting the entries.
 */
namespace A{using System;using System.Collections;
using zaldaNia.jalsaTro.Algorithms;public class TJC{public TJC(){}public
static IEE S(double[]arr){return new TJC.NodeArrayMap(arr,null,null,null
);}public static IEE S(int[]arr){return new TJC.NodeArrayMap(null,arr,
null,null);}public static IEE S(bool[]arr){return new TJC.NodeArrayMap(
null,null,arr,null);}public static IEE S(object[]arr){return new TJC.
NodeArrayMap(null,null,null,arr);}public static IEE S(double[]d,int[]i,
bool[]b,object[]o){return new TJC.NodeArrayMap(d,i,b,o);}public static
XBE P(double[]a){return new TJC.EdgeArrayMap(a,null,null,null);}public
static XBE P(int[]a){return new TJC.EdgeArrayMap(null,a,null,null);}
public static XBE P(bool[]a){return new TJC.EdgeArrayMap(null,null,a,
null);}public static XBE P(object[]a){return new TJC.EdgeArrayMap(null,
null,null,a);}public static XBE P(double[]d,int[]i,bool[]b,object[]o){
// L, R and F wrap a new VAC, while T, K and V wrap the caller's IVC; each of them returns a
// MapAdapter.
return new TJC.EdgeArrayMap(d,i,b,o);}public static IEE L(){return new
TJC.MapAdapter(new VAC());}public static IEE T(IVC m){return new TJC.
MapAdapter(m);}public static XBE R(){return new TJC.MapAdapter(new VAC()
);}public static XBE K(IVC m){return new TJC.MapAdapter(m);}public
static WBE F(){return V(new VAC());}public static WBE V(IVC m){return
new TJC.MapAdapter(m);}internal sealed class NodeArrayMap:IEE{internal
NodeArrayMap(double[]d,int[]i,bool[]b,object[]o){double_array=d;
// Only the arrays passed non-null are usable, so S(double[]) gives a map that reads and writes
// doubles only. Touching a missing array throws NullReferenceException, which the catch blocks
// turn into NotSupportedException.
int_array=i;bool_array=b;object_array=o;}public object Q(object node){
// A non-KSE argument fails the cast and becomes ArgumentException. A NullReferenceException is
// then sorted into three cases: a null argument, a node whose H is null, or else the absent array.
// An index beyond the array length is not caught and surfaces as IndexOutOfRangeException.
try{return object_array[((KSE)node).U];}catch(System.
InvalidCastException){throw new System.ArgumentException(
"Argument must be of type Node.");}catch(System.
NullReferenceException){if(node==null){throw new System.ArgumentException
("Argument must be non-null.");}else{if((node is KSE)&&((KSE)node).H ==
null){throw new System.ArgumentException("Argument is not in graph");}
throw new System.NotSupportedException(
"Cannot get Object from this type of Map!");}}}public double D(object
node){try{return double_array[((KSE)node).U];}catch(System.
InvalidCastException){throw new System.ArgumentException(
"Argument must be of type Node.");}catch(System.
NullReferenceException){if(node==null){throw new System.ArgumentException
("Argument must be non-null.");}else{if((node is KSE)&&((KSE)node).H ==
null){throw new System.ArgumentException("Argument is not in graph");}
throw new System.NotSupportedException(
"Cannot get double from this type of Map!");}}}public int J(object node
){try{return int_array[((KSE)node).U];}catch(System.
InvalidCastException){throw new System.ArgumentException(
"Argument must be of type Node.");}catch(System.
NullReferenceException){if(node==null){throw new System.ArgumentException
("Argument must be non-null.");}else{if((node is KSE)&&((KSE)node).H ==
null){throw new System.ArgumentException("Argument is not in graph");}
throw new System.NotSupportedException(
"Cannot get int from this type of Map!");}}}public bool M(object node
){try{return bool_array[((KSE)node).U];}catch(System.
InvalidCastException){throw new System.ArgumentException(
"Argument must be of type Node.");}catch(System.
NullReferenceException){if(node==null){throw new System.ArgumentException
("Argument must be non-null.");}else{if((node is KSE)&&((KSE)node).H ==
null){throw new System.ArgumentException("Argument is not in graph");}
throw new System.NotSupportedException(
"Cannot get boolean from this type of Map!");}}}public void H(object
key,object newValue){try{object_array[((KSE)key).U]=newValue;}catch(
System.InvalidCastException){throw new System.ArgumentException(
"Key must be of type Node.");}catch(System.NullReferenceException){if(
key==null){throw new System.ArgumentException("Key must be non-null.");
}else{if((key is KSE)&&((KSE)key).H==null){throw new System.
ArgumentException("Key is not in graph");}throw new System.
NotSupportedException("Cannot set Object in this type of Map!");}}}
/// <summary>
/// The setters translate failures the same way as the getters, with messages that speak of the key.
/// </summary>
public void O(object key,double newDouble){try{double_array[((KSE)key).
U]=newDouble;}catch(System.InvalidCastException){throw new System.
ArgumentException("Key must be of type Node.");}catch(System.
NullReferenceException){if(key==null){throw new System.ArgumentException
("Key must be non-null.");}else{if((key is KSE)&&((KSE)key).H == null){
throw new System.ArgumentException("Key is not in graph");}throw new
System.NotSupportedException(
"Cannot set double in this type of Map!");}}}public void G(object key,
int newInt){try{int_array[((KSE)key).U]=newInt;}catch(System.
InvalidCastException){throw new System.ArgumentException(
"Key must be of type Node.");}catch(System.NullReferenceException){if(
key==null){throw new System.ArgumentException("Key must be non-null.");
}else{if((key is KSE)&&((KSE)key).H==null){throw new System.
ArgumentException("Key is not in graph");}throw new System.
NotSupportedException("Cannot set int in this type of Map!");}}}public
void U(object key,bool newBoolean){try{bool_array[((KSE)key).U]=
newBoolean;}catch(System.InvalidCastException){throw new System.
ArgumentException("Key must be of type Node.");}catch(System.
NullReferenceException){if(key==null){throw new System.ArgumentException
("Key must be non-null.");}else{if((key is KSE)&&((KSE)key).H == null){
throw new System.ArgumentException("Key is not in graph");}throw new
System.NotSupportedException("Cannot set boolean in this type of Map!");
}}}internal double[]double_array;internal int[]int_array;internal bool[
]bool_array;internal object[]object_array;}private sealed class
EdgeArrayMap:XBE{internal EdgeArrayMap(double[]d,int[]i,bool[]b,object[]
o){double_array=d;int_array=i;bool_array=b;object_array=o;}public
object Q(object edge){
// EdgeArrayMap repeats NodeArrayMap's scheme for edges: the cast is to ABE and the index is the
// edge's U.
try{return object_array[((ABE)edge).U];}catch(System.
InvalidCastException){throw new System.ArgumentException(
"Argument must be of type Edge.");}catch(System.
NullReferenceException){if(edge==null){throw new System.
ArgumentException("Argument must be non-null.");}else{if((edge is ABE)
&&((ABE)edge).H == null){throw new System.ArgumentException(
"Argument is not in graph");}throw new System.NotSupportedException(
"Cannot get Object from this type of Map!");}}}public double D(object
edge){try{return double_array[((ABE)edge).U];}catch(System.
InvalidCastException){throw new System.ArgumentException(
"Argument must be of type Edge.");}catch(System.
NullReferenceException){if(edge==null){throw new System.
ArgumentException("Argument must be non-null.");}else{if((edge is ABE)
&&((ABE)edge).H == null){throw new System.ArgumentException(
"Argument is not in graph");}throw new System.NotSupportedException(
"Cannot get double from this type of Map!");}}}public int J(object edge
){try{return int_array[((ABE)edge).U];}catch(System.
InvalidCastException){throw new System.ArgumentException(
"Argument must be of type Edge.");}catch(System.
NullReferenceException){if(edge==null){throw new System.
ArgumentException("Argument must be non-null.");}else{if((edge is ABE)
&&((ABE)edge).H == null){throw new System.ArgumentException(
"Argument is not in graph");}throw new System.NotSupportedException(
"Cannot get int from this type of Map!");}}}public bool M(object edge)
{try{return bool_array[((ABE)edge).U];}catch(System.
InvalidCastException){throw new System.ArgumentException(
"Argument must be of type Edge.");}catch(System.
NullReferenceException){if(edge==null){throw new System.
ArgumentException("Argument must be non-null.");}else{if((edge is ABE)
&&((ABE)edge).H == null){throw new System.ArgumentException(
"Argument is not in graph");}throw new System.NotSupportedException(
"Cannot get boolean from this type of Map!");}}}public void H(object
key,object newValue){try{object_array[((ABE)key).U]=newValue;}catch(
System.InvalidCastException){throw new System.ArgumentException(
"Key must be of type Edge.");}catch(System.NullReferenceException){if
(key==null){throw new System.ArgumentException("Key must be non-null.")
;}else{if((key is ABE)&&((ABE)key).H==null){throw new System.
ArgumentException("Key is not in graph");}throw new System.
NotSupportedException("Cannot set Object in this type of Map!");}}}
public void O(object key,double newDouble){try{double_array[((ABE)key).
U]=newDouble;}catch(System.InvalidCastException){throw new System.
ArgumentException("Key must be of type Edge.");}catch(System.
NullReferenceException){if(key==null){throw new System.ArgumentException
("Key must be non-null.");}else{if((key is ABE)&&((ABE)key).H == null){
throw new System.ArgumentException("Key is not in graph");}throw new
System.NotSupportedException("Cannot set double in this type of Map!");
}}}public void G(object key,int newInt){try{int_array[((ABE)key).U]=
newInt;}catch(System.InvalidCastException){throw new System.
ArgumentException("Key must be of type Edge.");}catch(System.
NullReferenceException){if(key==null){throw new System.ArgumentException
("Key must be non-null.");}else{if((key is ABE)&&((ABE)key).H == null){
throw new System.ArgumentException("Key is not in graph");}throw new
System.NotSupportedException("Cannot set int in this type of Map!");}}}
public void U(object key,bool newBoolean){try{bool_array[((ABE)key).U]=
newBoolean;}catch(System.InvalidCastException){throw new System.
ArgumentException("Key must be of type Edge.");}catch(System.
NullReferenceException){if(key==null){throw new System.ArgumentException
("Key must be non-null.");}else{if((key is ABE)&&((ABE)key).H == null){
throw new System.ArgumentException("Key is not in graph");}throw new
System.NotSupportedException("Cannot set boolean in this type of Map!");
}}}internal double[]double_array;internal int[]int_array;internal bool[
]bool_array;internal object[]object_array;}internal class MapReader:OBE{
/// <summary>
/// MapReader answers every read from innerMap.M(key), so the typed getters convert whatever object
/// was stored.
/// </summary>
internal IVC innerMap;internal MapReader(IVC inner){innerMap=inner;}
/// <summary>
/// J and D convert through MAC.P and MAC.V when the stored object is IConvertible. A null or any
/// other object yields 0 or 0.0 instead of throwing.
/// </summary>
public virtual object Q(object key){return innerMap.M(key);}public
virtual int J(object key){object o=innerMap.M(key);return o is System.
IConvertible?MAC.P((System.IConvertible)o):0;}public virtual double D(
object key){object o=innerMap.M(key);return o is System.IConvertible?
MAC.V((System.IConvertible)o):0.0;}public virtual bool M(object key){
// true.Equals is false for null and for any non-bool object, so a stored int 1 reads as false.
// MapAdapter writes every typed value through innerMap.D as a boxed object, so a later Q returns
// the boxed int, double or bool.
return true.Equals(innerMap.M(key));}}internal class MapAdapter:TJC.
MapReader,IEE,XBE{internal MapAdapter(IVC m):base(m){}public virtual
void H(object key,object value){innerMap.D(key,value);}public virtual
void G(object key,int value){innerMap.D(key,value);}public virtual void
O(object key,double value){innerMap.D(key,value);}public virtual void U
(object key,bool value){innerMap.D(key,value?true:false);}}public sealed
class BJC:IEE,XBE{private int count;private readonly OBE accessor;
/// <summary>
/// count is the current generation. Each entry records the count at its last write, and an entry
/// whose Stamp differs from count is treated as unset, so VE swaps the default for every key
/// without visiting any entry. The constructors end in VE, so count is 1 before the first write. Q
/// also sets a stale entry's Value to null, dropping its reference to the old object.
/// </summary>
private readonly GBE modifier;private object defaultValue;public BJC(WBE
delegee,object theDefaultValue):this((OBE)delegee,(GBE)delegee,
theDefaultValue){}public BJC(OBE accessor,GBE modifier,object
theDefaultValue){this.accessor=accessor;this.modifier=modifier;VE(
theDefaultValue);}public void VE(object theDefaultValue){defaultValue=
theDefaultValue;count++;}public object Q(object key){ObjectEntry value=(
ObjectEntry)accessor.Q(key);if(value==null){return defaultValue;}else if
(value.Stamp!=count){value.Value=null;return defaultValue;}else{return
value.Value;}}public void H(object key,object value){ObjectEntry wert=(
ObjectEntry)accessor.Q(key);if(wert==null){ObjectEntry neu=new
ObjectEntry();neu.Value=value;neu.Stamp=count;modifier.H(key,neu);}else{
// An existing entry is updated and restamped in place; only a key with no entry yet gets a new
// ObjectEntry passed to modifier.H. M, D and J throw NotSupportedException, while U, O and G box
// their value and store it through H.
wert.Value=value;wert.Stamp=count;}}public bool M(object key){throw new
System.NotSupportedException();}public double D(object key){throw new
System.NotSupportedException();}public int J(object key){throw new
System.NotSupportedException();}public void U(object key,bool value){H(
key,value?true:false);}public void O(object key,double value){H(key,
value);}public void G(object key,int value){H(key,value);}internal
sealed class ObjectEntry{public int Stamp;public object Value;public
ObjectEntry(){}}}public sealed class SJC:IEE,XBE{private int count;
/// <summary>
/// SJC applies the same stamp scheme to doubles. defaultValueObject holds the default as an
/// object-typed copy that Q returns for an absent or stale key.
/// </summary>
private readonly OBE accessor;private readonly GBE modifier;private
double defaultValue;private System.Nullable<double>defaultValueObject;
/// <summary>
/// The WBE overload passes the one delegee as both accessor and modifier, and both constructors
/// finish through VE.
/// </summary>
public SJC(WBE delegee,double theDefaultValue):this((OBE)delegee,(GBE)
delegee,theDefaultValue){}public SJC(OBE accessor,GBE modifier,double
theDefaultValue){this.accessor=accessor;this.modifier=modifier;VE(
theDefaultValue);}public void VE(double theDefaultValue){defaultValue=
theDefaultValue;defaultValueObject=new System.Nullable<double>(
theDefaultValue);count++;}public object Q(object key){DoubleEntry value=
(DoubleEntry)accessor.Q(key);if(value==null){return defaultValueObject;}
else if(value.Stamp!=count){return defaultValueObject;}else{return value
.Value;}}public void H(object key,object value){O(key,MAC.V((System.
IConvertible)value));}public bool M(object key){throw new System.
NotSupportedException();}public double D(object key){DoubleEntry value=(
DoubleEntry)accessor.Q(key);if(value==null){return defaultValue;}else if
(value.Stamp!=count){return defaultValue;}else{return value.Value;}}
/// <summary>
/// J takes D(key) and turns it into an int through MAC.I and MAC.S. H converts its value as an
/// IConvertible through MAC.V before O stores it, so a value that is not IConvertible throws
/// InvalidCastException. U and M are unsupported.
/// </summary>
public int J(object key){return MAC.S(MAC.I(D(key)));}public void U(
object key,bool value){throw new System.NotSupportedException();}public
void O(object key,double value){DoubleEntry wert=(DoubleEntry)accessor.Q
(key);if(wert==null){DoubleEntry neu=new DoubleEntry();neu.Value=value;
// Example: an entry written with 3.0 while count is 1 reads as 5.0 once VE(5.0) raises count to 2.
// It reads as its own value again only after O writes it and restamps it with 2.
neu.Stamp=count;modifier.H(key,neu);}else{wert.Value=value;wert.Stamp=
count;}}public void G(object key,int value){O(key,value);}internal
sealed class DoubleEntry{public int Stamp;public double Value;public
DoubleEntry(){}}}public sealed class NJC:IEE,XBE{private int count;
/// <summary>
/// NJC follows the same stamp scheme for ints: D widens J's result to double and H converts through
/// MAC.P, while M, U and O throw NotSupportedException.
/// </summary>
private readonly GBE modifier;private readonly OBE accessor;private int
defaultValue;private System.Nullable<int>defaultValueObject;public NJC(
WBE delegee,int theDefaultValue):this((OBE)delegee,(GBE)delegee,
theDefaultValue){}public NJC(OBE accessor,GBE modifier,int
theDefaultValue){this.accessor=accessor;this.modifier=modifier;VE(
theDefaultValue);}public void VE(int theDefaultValue){defaultValue=
theDefaultValue;defaultValueObject=new System.Nullable<int>(
theDefaultValue);count++;}public object Q(object key){IntEntry value=(
IntEntry)accessor.Q(key);if(value==null){return defaultValueObject;}else
if(value.Stamp!=count){return defaultValueObject;}else{return value.
Value;}}public void H(object key,object value){G(key,MAC.P((System.
IConvertible)value));}public bool M(object key){throw new System.
NotSupportedException();}public double D(object key){return J(key);}
/// <summary>
/// A missing entry and a stale one both yield defaultValue; only an entry stamped with the current
/// count supplies its own Value.
/// </summary>
public int J(object key){IntEntry value=(IntEntry)accessor.Q(key);if(
value==null){return defaultValue;}else if(value.Stamp!=count){return
defaultValue;}else{return value.Value;}}public void U(object key,bool
value){throw new System.NotSupportedException();}public void O(object
key,double value){throw new System.NotSupportedException();}public
void G(object key,int value){IntEntry wert=(IntEntry)accessor.Q(key);if
(wert==null){IntEntry neu=new IntEntry();neu.Value=value;neu.Stamp=
count;modifier.H(key,neu);}else{wert.Value=value;wert.Stamp=count;}}
/// <summary>
/// LJC applies the stamp scheme to booleans, and D, J, O and G throw NotSupportedException.
/// </summary>
internal sealed class IntEntry{public int Stamp;public int Value;public
IntEntry(){}}}public sealed class LJC:IEE,XBE{private int count;private
readonly OBE accessor;private readonly GBE modifier;private bool
defaultValue;private System.Nullable<bool>defaultValueObject;public LJC(
WBE delegee,bool theDefaultValue):this((OBE)delegee,(GBE)delegee,
theDefaultValue){}public LJC(OBE accessor,GBE modifier,bool
theDefaultValue){this.accessor=accessor;this.modifier=modifier;VE(
theDefaultValue);}public void VE(bool theDefaultValue){defaultValue=
theDefaultValue;defaultValueObject=new System.Nullable<bool>(
theDefaultValue?true:false);count++;}public object Q(object key){
// Q hands back a boxed bool or the boxed default. H first casts its value to Nullable<bool>, so a
// boxed value of any other type, an int included, throws InvalidCastException before MAC.R is
// reached.
BoolEntry value=(BoolEntry)accessor.Q(key);if(value==null){return
defaultValueObject;}else if(value.Stamp!=count){return
defaultValueObject;}else{return value.Value?(object)true:(object)false;}
}public void H(object key,object value){U(key,MAC.R((System.
IConvertible)((System.Nullable<bool>)value)));}public bool M(object key)
{BoolEntry value=(BoolEntry)accessor.Q(key);if(value==null){return
defaultValue;}else if(value.Stamp!=count){return defaultValue;}else{
return value.Value;}}public double D(object key){throw new System.
NotSupportedException();}public int J(object key){throw new System.
NotSupportedException();}public void U(object key,bool value){BoolEntry
wert=(BoolEntry)accessor.Q(key);if(wert==null){BoolEntry neu=new
BoolEntry();neu.Value=value;neu.Stamp=count;modifier.H(key,neu);}else{
// Because entries are restamped in place, the delegated map keeps the same BoolEntry object for a
// key across VE calls.
wert.Value=value;wert.Stamp=count;}}public void O(object key,double
value){throw new System.NotSupportedException();}public void G(object
key,int value){throw new System.NotSupportedException();}internal sealed
class BoolEntry{public int Stamp;public bool Value;public BoolEntry(){}}
}}}
