using System;

namespace Algorithms
{
/// <summary> A holder for objects to place on a graph with just one
/// dereference.
/// </summary>
internal class ValueHolder : GQA
{
protected NPA node;
private Object value;
public ValueHolder() : base()
{
}
public virtual Object GetValue()
{
return value;
}
public virtual void SetValue(Object value)
{
this.value = value;
}
public override System.String ToString()
{
// Throws if no value has been set, since value is then null.
return value.ToString();
}
}

}
