using jalsatro;

namespace b
{
/// <summary>
///
/// This class implements operations on faces
///
/// </summary>
internal sealed class YRt
{
    private readonly YRk kernel;

    private readonly YRE source;

    private readonly YRE target;

    private readonly YRE lower;

    private readonly YRE upper;

    private readonly YRn xComponent;

    private readonly YRn yComponent;

    public YRt(YRE start, YRE end, YRk calculator)
    {
        source = start;
        target = end;
        // xComponent and yComponent are the scaled differences tx*sw - sx*tw and ty*sw - sy*tw;
        // both are zero when the two ends are the same point.
        xComponent = target.f().qC(source.a()).qn(source.f().qC(target.a()));
        yComponent =
            target.e().qC(source.a()).qn(source.e().qC(target.a()));
        kernel = calculator;

        // lower and upper hold the ends in the kernel's order so the containment check can test a
        // range independent of direction.
        if (kernel.at().Compare((object) source, (object) target) < 0)
        {
            lower = source;
            upper = target;
        }
        else
        {
            lower = target;
            upper = source;
        }
    }


    /// <summary>
    /// the source of the oriented face this instance represents
    /// </summary>
    /// <returns>YRE representing the source of this face</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public YRE d()
    {
        return source;
    }

    /// <summary>
    /// the target of the oriented face
    /// </summary>
    /// <returns>YRE representing the target of this face</returns>
    [System.Runtime.CompilerServices.SpecialName]
    public YRE b()
    {
        return target;
    }

    /// <summary>
    /// gives the 3rd coordinate of the face's normal, and if it is
    /// zero, (0,0,0) is normal shared by the source and target vertices
    /// </summary>
    /// <returns>3rd comp of the intersection normal of proj(e1) =
    /// source, proj(e2) = target </returns>
    [System.Runtime.CompilerServices.SpecialName]
    public YRn c()
    {
        return xComponent;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public YRn e()
    {
        return yComponent;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool a()
    {
        // True when source and target are the same point, so the face is a single vertex.
        return (xComponent.RR() == 0) && (yComponent.RR() == 0);
    }

    /// <summary>
    /// Is the YRE inside of the YRt , boundary inclusive.
    /// </summary>
    /// <param name="vertex">YRE</param>
    /// <returns>true if the vertex is inside of face</returns>
    public bool ks(YRE vertex)
    {
        if (!a())
        {
            YRE from = d();
            YRE to = this.b();
            // The vertex must lie on the supporting line and between the ordered ends, the ends
            // included.
            if ((kernel.bf(from, to, vertex) == 0) && (kernel.at().Compare((object) lower, (object) vertex) <= 0) && (kernel.at().Compare((object) vertex, (object) upper) <= 0))
            {
                return true;
            }
            return false;
        }
        else
        {
            // A degenerate face contains only its own vertex.
            return UW.YS.l<object, object>(source, vertex, 900, 'Ͼ');
        }
    }

    /// <summary>
    /// determines whether this face intersects the given face
    /// </summary>
    /// <returns>whether the faces share at least one YRE</returns>
    public bool ks(YRt other)
    {
        if (!a())
        {
            if (!other.a())
            {
                int otherSourceSide = kernel.sG(this, other.d());
                int otherTargetSide = kernel.sG(this, other.b());
                int sourceSide = kernel.sG(other, d());
                int targetSide = kernel.sG(other, this.b());
                // If either end of other is off this line, both ends on one side rule out a
                // crossing; otherwise this face's ends must lie on different sides of other.
                if ((otherSourceSide != 0) || (otherTargetSide != 0))
                {
                    if (otherSourceSide == otherTargetSide)
                    {
                        return false;
                    }
                    return !(sourceSide == targetSide);
                }
                // Both faces lie on one line here, so they meet only if some end lies within the
                // other face.
                if (other.ks(d()) || other.ks(this.b()))
                {
                    return true;
                }
                if (ks(other.d()) || ks(other.b()))
                {
                    return true;
                }
            }
            else
            {
                return ks(other.d());
            }
        }
        else
        {
            return other.ks(source);
        }
        return false;
    }

    /// <summary>
    /// Returns a YRE shared by this face and the given face.
    /// </summary>
    /// <param name="other">face with which the intersection is to be computed</param>
    /// <returns>the shared vertex, or null if there is none</returns>
    public YRE kR(YRt other)
    {
        YRE ownSource = source;
        YRE ownTarget = target;
        YRE otherSource = other.d();
        YRE otherTarget = other.b();
        if (!a())
        {
            if (!other.a())
            {
                int otherSourceSide = kernel.sG(this, other.d());
                int otherTargetSide = kernel.sG(this, other.b());
                int sourceSide = kernel.sG(other, d());
                int targetSide = kernel.sG(other, this.b());
                if ((otherSourceSide != 0) || (otherTargetSide != 0))
                {
                    // A proper crossing needs each face's ends split by the other's line; only
                    // then is the line intersection computed.
                    if ((otherSourceSide != otherTargetSide) && (sourceSide != targetSide))
                    {
                        return kP(other);
                    }
                    return null;
                }
                // For collinear faces the first contained end is returned, so the result depends
                // on this check order.
                if (other.ks(ownSource))
                {
                    return ownSource;
                }
                if (other.ks(ownTarget))
                {
                    return ownTarget;
                }
                if (ks(otherSource))
                {
                    return otherSource;
                }
                if (ks(otherTarget))
                {
                    return otherTarget;
                }
                return null;
            }
            else
            {
                if (ks(otherSource))
                {
                    return otherSource;
                }
                return null;
            }
        }
        else
        {
            if (other.ks(ownSource))
            {
                return ownSource;
            }
            return null;
        }
    }

    /// <summary>
    /// Constructs the intersection of this face with the given YRt.
    /// </summary>
    /// <param name="other">the face to intersect with</param>
    /// <returns>a YRE that forms the intersection of this YRt with the
    /// parameter YRt, or null if the faces are parallel</returns>
    public YRE kP(YRt other)
    {
        YRE ownSource = source;
        YRE ownTarget = target;
        YRE otherSource = other.d();
        YRE otherTarget = other.b();
        // The determinant of the two direction vectors; zero means parallel or collinear lines
        // with no single crossing.
        YRn denominator = yComponent.qC(other.c()).qn(other.e().qC(xComponent));
        if (denominator.RR() == 0)
        {
            return null;
        }
        YRn ownCross = ownTarget.f().qC(ownSource.e()).qn(ownSource.f().qC(ownTarget.e()));
        YRn otherCross = otherTarget.f().qC(otherSource.e()).qn(otherSource.f().qC(otherTarget.e()));
        YRn xNumerator = otherCross.qC(xComponent).qn(ownCross.qC(other.c()));
        YRn yNumerator = otherCross.qC(yComponent).qn(ownCross.qC(other.e()));
        // The point comes back in homogeneous form; YRE flips the signs when the denominator is
        // negative.
        return new YRE(xNumerator, yNumerator, denominator);
    }

    public override bool Equals(object obj)
    {
        if (obj == this)
        {
            return true;
        }
        if (obj is YRt)
        {
            YRt other = (YRt) obj;
            // Equality depends on orientation: a face and its reverse are not equal.
            if (UW.YS.l<object, object>(other.d(), source, 892, '̆') &&
                UW.YS.l<object, object>(other.b(), target, 298, 'Ő'))
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    public override int GetHashCode()
    {
        return (31*(YRC.I<object>(source, 1012, 'ϋ'))) + (target.GetHashCode());
    }

    public override string ToString()
    {
        return EY.t(new object[]
                         {
                             "[S: ", source, " - T:", target, ']'
                         }, 709, 762);
    }
}
} // namespace b
