/*
 * Serves per-node values from a map filled through SetValue. Defined reports true for any Node,
 * whether or not a value was set.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class NodeDataProvider : DataProviderAdapter
{
    private HashMap values;

    public NodeDataProvider()
    {
        values = new HashMap();
    }

    public override bool Defined(object dataHolder)
    {
        if (dataHolder is Node)
        {
            return true;
        }
        return false;
    }

    public override object Get(object dataHolder)
    {
        return values[dataHolder];
    }

    public virtual void SetValue(Node node, object value)
    {
        values[node] = value;
    }
}
