/*
 * Static factories for Wt: s and n create a uV or a Guf with no arguments, R and u build one from
 * a given Wt, and F builds a Guf from an IComparer.
 */
using System;
using System.Collections;
using Array = System.Array;
using Math = System.Math;
using Type = System.Type;
using ResourceManager = System.Resources.ResourceManager;
using URI = System.Uri;
namespace p
{
public static class GiQ
{
    internal static byte[] qU;
    public static Wt s()
    {
        return new uV();
    }
    public static Wt R(Wt a)
    {
        return new uV(a);
    }
    public static Wt n()
    {
        return new Guf();
    }
    public static Wt u(Wt a)
    {
        return new Guf(a);
    }
    public static Wt F(IComparer a)
    {
        return new Guf(a);
    }
}
}
