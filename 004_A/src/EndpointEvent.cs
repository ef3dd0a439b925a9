/*
 * Describes one sweep event: a position, a range from rangeStart to rangeEnd, a kind that is Open
 * or Close, and a sequence id that alone decides equality and hashing. Each event carries two
 * lists, forward and backward, that collect related endpoint events and RoutingPatch items, plus
 * an untyped payload for attached data.
 */
using zaldaNia.Algorithms;

internal class EndpointEvent
{
    public const sbyte Open = 8;

    public const sbyte Close = -8;

    private double position;

    private double rangeStart;

    private double rangeEnd;

    private sbyte kind;

    /// <summary>
    /// Identity of the event: two events with the same id are equal even when position, range or
    /// kind differ, so ids must be unique among events kept in hashed collections.
    /// </summary>
    private long sequenceId;

    private object payload;

    public YList forwardItems;

    public YList backwardItems;

    public EndpointEvent(double position, double rangeStart, double rangeEnd, sbyte kind, long sequenceId)
    {
        this.position = position;
        this.rangeStart = rangeStart;
        this.rangeEnd = rangeEnd;
        this.kind = kind;
        this.sequenceId = sequenceId;
        this.forwardItems = new YList();
        this.backwardItems = new YList();
    }

    public override bool Equals(object other)
    {
        return other is EndpointEvent && ((EndpointEvent)other).sequenceId == this.sequenceId;
    }

    public override int GetHashCode()
    {
        // Folds the 64-bit id into 32 bits by XOR of its high and low halves; the id 0x1_00000002
        // hashes to 1 XOR 2, which is 3.
        return (int)(this.sequenceId ^ (long)((ulong)this.sequenceId >> 32));
    }

    /// <summary>
    /// Both endpoint events and RoutingPatch items share the same lists, so readers must check each
    /// element's type.
    /// </summary>
    public virtual void AddEndpoint(bool forward, EndpointEvent endpoint)
    {
        if (forward)
        {
            this.forwardItems.Add(endpoint);
            return;
        }
        this.backwardItems.Add(endpoint);
    }

    public virtual void AddItem(bool forward, RoutingPatch segment)
    {
        if (forward)
        {
            this.forwardItems.Add(segment);
            return;
        }
        this.backwardItems.Add(segment);
    }

    /// <summary>
    /// No type check on set; get returns null until something has been stored.
    /// </summary>
    public virtual object Payload
    {
        get
        {
            return this.payload;
        }
        set
        {
            this.payload = value;
        }
    }

    public virtual double Position
    {
        get
        {
            return this.position;
        }
    }

    public virtual double RangeStart
    {
        get
        {
            return this.rangeStart;
        }
    }

    public virtual double RangeEnd
    {
        get
        {
            return this.rangeEnd;
        }
    }

    public virtual sbyte Kind
    {
        get
        {
            return this.kind;
        }
    }

    public virtual long SequenceId
    {
        get
        {
            return this.sequenceId;
        }
    }

    public override string ToString()
    {
        // Any kind other than Open prints as CLOSE.
        return (this.kind == Open ? "OPEN;" : "CLOSE;") + this.position.ToString() + ";[" + this.rangeStart.ToString() + ".." + this.rangeEnd.ToString() + "];#" + this.sequenceId.ToString();
    }
}
