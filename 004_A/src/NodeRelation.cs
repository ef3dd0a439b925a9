using zaldaNia.Algorithms;

/// <summary>
/// What a node of the series-parallel decomposition tree stands for: its kind (0 a single edge,
/// 1 a series composition, 2 a parallel composition) and the two terminal nodes of the original
/// graph between which that part lies.
/// </summary>
internal class NodeRelation
{
    private readonly int kind;
    private readonly Node source;
    private readonly Node target;

    internal NodeRelation(int kind, Node source, Node target)
    {
        this.kind = kind;
        this.source = source;
        this.target = target;
    }

    internal virtual int Kind()
    {
        return kind;
    }

    internal virtual Node Source()
    {
        return source;
    }

    internal virtual Node Target()
    {
        return target;
    }

    public override string ToString()
    {
        return "NodeRelation{kind=" + kind + ", source=" + source + ", target=" + target + "}";
    }
}
