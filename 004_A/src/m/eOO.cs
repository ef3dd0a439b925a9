/*
 * Adapts a Wm cursor to eKq. It caches the cursor's Q flag after construction and after every
 * move, so Ok answers without calling the cursor.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace m
{

internal sealed class eOO:eKq
{
    private Wm cursor;
    private bool valid;

    public eOO(Wm source)
    {
        this.cursor=source;
        this.cursor.n();
        this.valid=this.cursor.Q;
    }

    /// <summary>
    /// Fills pair with two cursor items: M at the current position, then M after Pn, and finally
    /// calls Pc. It throws when pair is null, has fewer than two slots, or the cached flag says the
    /// cursor is not valid.
    /// </summary>
    public void tQ(Wv[] pair)
    {
        if(pair==null)
        {
            throw new System.ArgumentException("Parameter == null");
        }
        if(pair.Length<2)
        {
            throw new System.ArgumentException("Parameter Array Size < 2");
        }
        if(!this.valid)
        {
            throw new System.Exception("Cursor is not valid");
        }
        pair[0]=this.cursor.M;
        this.cursor.Pn();
        pair[1]=this.cursor.M;
        this.cursor.Pc();
    }

    public bool Ok
    {
        get
        {
            return this.valid;
        }
    }

    /// <summary>
    /// L, K, n and x move the cursor, so they refresh the cached validity.
    /// </summary>
    public void L()
    {
        this.cursor.L();
        this.valid=this.cursor.Q;
    }

    public void K()
    {
        this.cursor.K();
        this.valid=this.cursor.Q;
    }

    public void n()
    {
        this.cursor.n();
        this.valid=this.cursor.Q;
    }

    public void x()
    {
        this.cursor.x();
        this.valid=this.cursor.Q;
    }

    /// <summary>
    /// Allocates a fresh two-element array on every read.
    /// </summary>
    public object Current
    {
        get
        {
            Wv[] pair=new Wv[2];
            this.tQ(pair);
            return pair;
        }
    }

    public int Size
    {
        get
        {
            return this.cursor.K;
        }
    }
}
}
