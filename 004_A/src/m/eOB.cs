/*
 * Abstract base that holds a graph. Storing a graph through the constructor or through w stores it
 * in Y and then runs the subclass's Fu setup hook. Subclasses answer two Wq-returning queries, one
 * for a given cell and one with no argument.
 */
using m;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace m
{
internal abstract class eOB
{
    internal zaldaNia.jalsaTro.Algorithms.Graph Y;

    internal eOB()
    {
    }

    internal eOB(zaldaNia.jalsaTro.Algorithms.Graph graph):this()
    {
        this.w(graph);
    }

    internal virtual void w(zaldaNia.jalsaTro.Algorithms.Graph graph)
    {
        this.Y=graph;
        this.Fu();
    }

    protected abstract void Fu();

    internal abstract Wq LB(WC cell);

    internal abstract Wq FV();
}
}
