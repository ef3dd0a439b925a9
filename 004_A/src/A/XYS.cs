/*
 * Models a tree node with a parent link, an MBE child collection and a depth; nodes without a
 * parent are roots at depth 0. S(XYS) adds a child and P() removes this node from its parent's
 * collection.
 */
namespace A{
  internal  class XYS:IHS{
    
    
    protected XYS bav;
    protected MBE baw;
    protected int L;
    
    
    public XYS():this((XYS)null){ }
    
    public XYS(XYS parent):this(parent,(MBE)null){ }
    
    public XYS(XYS parent,MBE children)
    {
      // Depth is set only here, so a child of a depth-2 node gets depth 3.
      bav = parent; baw = children; if (K()){ L = 0; } else{ L = bav.L+1; }
    }
    
    public XYS(XYS parent,MBE children,int depth){
      bav = parent; baw = children; this.L = depth;
    }
    
    public virtual JU R(){
      // A null or empty collection is replaced by a new MBE before JE is called.
      if (F()){ baw = new MBE(); }return baw.JE();
    }
    
    public virtual void S(MBE children){ baw = children; }
    
    
    public virtual int V(){ return L; }
    public virtual void S(int depth){ L = depth; }
    
    
    public virtual IHS T(){ return bav; }
    
    public virtual void P(XYS parent){ bav = parent; }
    
    public virtual bool F(){ if (baw == null){ return true; }if (baw.Count == 0){ return true; }
      return false; }
    
    public virtual bool K(){ if (bav == null){ return true; }else{ return false; } }
    
    public virtual void S(XYS child){ if (baw == null){ baw = new MBE(); } baw.M(child); }
    
    public virtual void P(){ if (!K()){ XYS parent = (XYS)this.T(); parent.baw.Remove(this); } }
  }
}
