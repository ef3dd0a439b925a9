/*
 * Stores one value per sweep event in a hash map keyed by the event, so events with the same
 * sequence id share a value; Defined accepts any EndpointEvent, whether set or not.
 */
using zaldaNia.Algorithms.Util;

internal class SweepEventDataProvider : DataProviderAdapter
{
    private HashMap values;

    public SweepEventDataProvider()
    {
        this.values = new HashMap();
    }

    public override bool Defined(object dataHolder)
    {
        return dataHolder is EndpointEvent;
    }

    public override object Get(object dataHolder)
    {
        return this.values[dataHolder];
    }

    public virtual void Set(EndpointEvent endpointEvent, object value)
    {
        this.values[endpointEvent] = value;
    }
}
