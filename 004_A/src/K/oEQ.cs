namespace K {
/// <summary>
/// Edge router and layerer stay null until set; the getters return them as stored.
/// </summary>
internal abstract class oEQ : oEn {
    protected YA F;
    protected oEl s;
    protected oER v;
    public abstract void Qt(okw p0);
    [System.Runtime.CompilerServices.SpecialName]
    public virtual YA e() {
        return EE.x(F);
    }
    /// <summary>
    /// Convenience method that replaces all currently assigned context keys with the given sequence of keys.
    /// </summary>
    public virtual void QX(YA objects) {
        // Replaces rather than appends: an empty argument leaves no keys assigned.
        F.Clear();
        F.U(objects);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual oEl c() {
        return s;
    }
    public virtual void QV(oEl edgeRouter) {
        this.s = edgeRouter;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual oER d() {
        return v;
    }
    public virtual void QS(oER layerer) {
        this.v = layerer;
    }
    public virtual void tA() {
    }
    public oEQ() {
        F = new Yt();
    }
}
}
