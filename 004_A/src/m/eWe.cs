/*
 * Keeps a random source, a factor, an optional graph filter and per-node value arrays; gd accepts
 * a graph when no filter is set or the filter accepts it, and q refreshes g and f from Q.
 */
namespace m {

	public class eWe:Dx {
	  private Dv filter;
	  protected TK Q;
	  protected KB T;
	  protected double[] g;
	  protected double[] f;
	  protected double[] I;
	  protected double[] M;
	  protected WC[] S;
	  private double factor;
	  public eWe(double factor):this(new KB(42L), factor) {
	  }

	  public eWe(KB random, double factor) {
		// A null generator is replaced by a new KB rather than rejected.
		if (random == null) {
		  random = new KB();
		}
		T = random;
		this.factor = factor;
	  }

	  public virtual bool gd(TK graph) {
		return filter == null || filter.gd(graph);
	  }

	  //re-evaluate values
	  protected virtual void q() {
		// Q, S, g and f must be set first, and g and f must be at least as long as S; a runs from
		// the last index down to 0.
		int a = S.Length - 1;
		while (a >= 0) {
		  g[a] = Q.w(S[a]);
		  f[a] = Q.m(S[a]);
		  a--;
		}
	  }

	  public virtual Dv j {
		get {
		  return filter;
		}
		set {
		  filter=value;
		}
	  }
	}
}
