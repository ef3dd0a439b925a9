/*
 * Edge with no original edges and a settable weight. Fz returns that weight, Fx is always true and
 * FS always false, so eOR.Vu never unlinks it.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace m
{
internal sealed class eOy:eOs
{
    internal int x;

    public eOy(eOR sourceNode,eOR targetNode,int weight):base(sourceNode,targetNode)
    {
        this.x=weight;
    }

    internal override int Fz()
    {
        return this.x;
    }

    internal void LM(int weight)
    {
        this.x=weight;
    }

    internal override bool Fx()
    {
        return true;
    }

    internal override bool FS()
    {
        return false;
    }
}
}
