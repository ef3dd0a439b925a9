using jalsatro;

namespace b
{
internal sealed class YRE
{
    private readonly YRn xCoordinate;

    private readonly YRn yCoordinate;

    private readonly YRn wCoordinate;

    private readonly double xValue;

    private readonly double yValue;

    private readonly double wValue;

    public YRE(YRn x, YRn y, YRn w)
    {
        // The vertex is stored with a positive w by negating all three coordinates, which keeps
        // the same point and lets comparisons that multiply by w keep their direction.
        if (w.RR() > 0)
        {
            xCoordinate = x;
            yCoordinate = y;
            wCoordinate = w;
        }
        else
        {
            xCoordinate = x.RP();
            yCoordinate = y.RP();
            wCoordinate = w.RP();
        }
        // Double copies are taken after normalizing, so their signs match the stored exact
        // coordinates.
        xValue = xCoordinate.RD();
        yValue = yCoordinate.RD();
        wValue = wCoordinate.RD();
    }

    /// <summary>
    /// the x-coordinate of the (normalized) vertex as a YRn
    /// </summary>
    /// <returns>the x-coordinate of the (normalized) vertex as a
    /// YRn</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public YRn f()
    {
        return xCoordinate;
    }

    /// <summary>
    /// gives the y-coordinate as a (normalized) YRn
    /// </summary>
    /// <returns>a (normalized) YRn representing the y-coordinate of
    /// the vertex</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public YRn e()
    {
        return yCoordinate;
    }

    /// <summary>
    /// gives the w-coordinate as a (normalized) YRn
    /// </summary>
    /// <returns>a (normalized) YRn representing the w-coordinate of
    /// the vertex</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public YRn a()
    {
        return wCoordinate;
    }

    /// <summary>
    /// gives the x-coordinate as a double value (this is for
    /// optimization purposes)
    /// </summary>
    /// <returns>a double representation of the x-coordinate</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public double b()
    {
        return xValue;
    }

    /// <summary>
    /// gives the y-coordinate as a double value (this is for
    /// optimization purposes)
    /// </summary>
    /// <returns>a double representation of the y-coordinate</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public double c()
    {
        return yValue;
    }

    /// <summary>
    /// gives the w-coordinate as a double value (this is for
    /// optimization purposes)
    /// </summary>
    /// <returns>a double representation of the w-coordinate</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public double d()
    {
        return wValue;
    }

    /// <summary>
    /// compares the parameter to this instance
    /// </summary>
    /// <param name="obj">an object to be compared with this YRE instance</param>
    /// <returns>true for  equality</returns>
    public sealed override bool Equals(object obj)
    {
        if (obj == this)
        {
            return true;
        }
        if (obj is YRE)
        {
            YRE other = (YRE) obj;
            // Points are equal when x1*w2 == x2*w1 and y1*w2 == y2*w1, so (2, 4, 2) equals (1, 2,
            // 1) without dividing.
            int xComparison = xCoordinate.qC(other.a()).qv(other.f().qC(wCoordinate));
            int yComparison = yCoordinate.qC(other.a()).qv(other.e().qC(wCoordinate));
            return (xComparison == 0) && (yComparison == 0);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// gives a hash code to this YRE instance
    /// </summary>
    /// <returns>the hash code</returns>
    public override int GetHashCode()
    {
        // The hash uses only the signs of x and y, which do not depend on the scale since w is
        // positive, so two vertices equal under Equals hash alike.
        int hash = xCoordinate.RR();
        hash = (31*hash) + (yCoordinate.RR());
        return hash;
    }

    public override string ToString()
    {
        return EY.t(new object[]
                          {
                              "X: ", xCoordinate, " Y: ", yCoordinate, " W: ", wCoordinate
                          }, 661, 682);
    }
}
}
