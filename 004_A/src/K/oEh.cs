/*
 * Rescales the two values of a size object by a factor derived from minimumSize and the context's
 * ratio dg() / dh(); minimumSize defaults to 0.2.
 */
namespace K {
internal sealed class oEh : okA {
    internal oEh(double minimumSize) {
        this.minimumSize = minimumSize;
    }
    internal oEh() : this(0.2) {
    }
    public okg ww(okB graph, okw context, okM sizes) {
        okg sizes2 = graph.h0();
        double scaleFactor = a(context);
        if (Yp.iK.R(scaleFactor, '˗', 'ʂ')) {
            return sizes;
        }
        if (dC.d(scaleFactor, 213, 222)) {
            return sizes;
        }
        // A factor this close to zero would make the division by scaleFactor below explode, so
        // sizes is returned unchanged.
        if (scaleFactor < 1e-07) {
            return sizes;
        }
        sizes2.br(context.d().dj(), sizes);
        // The first two arguments are differences: with ex() 10, ez() 10 and factor 2 they are 10
        // and -5.
        sizes.wI(sizes.ex() * scaleFactor - sizes.ex(), sizes.ez() / scaleFactor - sizes.ez(), 0);
        return sizes;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double a() {
        return minimumSize;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void a(double value) {
        minimumSize = value;
    }
    internal double a(okw context) {
        double aspectRatio = context.d().dg() / context.d().dh();
        double scaledMinimumNodeSize = minimumSize / aspectRatio;
        return YM.a(scaledMinimumNodeSize, 'k', 64);
    }
    private double minimumSize;
}
}
