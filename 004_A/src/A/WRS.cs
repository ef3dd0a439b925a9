using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;
using IRC = zaldaNia.jalsaTro.Algorithms.IDataMap;
using XBE = zaldaNia.jalsaTro.Algorithms.IDataProvider;
namespace A
{
	internal class WRS : SAE
	{
		private Graph graph;
		private WBE memento;
		public WRS(Graph S)
		{
			graph = S;
			memento = TJC.F();
			if (S != null)
			{
				S.LC(CAE.S, TDC.L(memento));
			}
		}
		public virtual object L
		{
			get
			{
				return memento;
			}
		}
		public virtual void T()
		{
			if (graph != null)
			{
				graph.TC(CAE.S);
				graph = null;
			}
			memento = null;
		}
		public virtual EAE R(object S, object P)
		{
			// When no third argument is given, it defaults to 1.
			UKS constraint = new UKS((sbyte)1, S, 1);
			Register(P, constraint);
			return constraint;
		}
		public virtual EAE R(object S, object P, int L)
		{
			UKS constraint = new UKS((sbyte)1, S, L);
			Register(P, constraint);
			return constraint;
		}
		public virtual EAE R(object S, object P, int L, int T)
		{
			UKS constraint = new UKS((sbyte)1, S, L, T);
			Register(P, constraint);
			return constraint;
		}
		public virtual EAE K(object S, object P)
		{
			UKS constraint = new UKS((sbyte)-1, S, 1);
			Register(P, constraint);
			return constraint;
		}
		public virtual EAE K(object S, object P, int L)
		{
			UKS constraint = new UKS((sbyte)-1, S, L);
			Register(P, constraint);
			return constraint;
		}
		public virtual EAE K(object S, object P, int L, int T)
		{
			UKS constraint = new UKS((sbyte)-1, S, L, T);
			Register(P, constraint);
			return constraint;
		}
		public virtual EAE F(object S, object P)
		{
			UKS constraint = new UKS((sbyte)0, S, 0);
			Register(P, constraint);
			return constraint;
		}
		public virtual EAE V(object S)
		{
			UKS constraint = new UKS((sbyte)2, null, 0);
			Register(S, constraint);
			return constraint;
		}
		public virtual EAE I(object S)
		{
			UKS constraint = new UKS((sbyte)-2, null, 0);
			Register(S, constraint);
			return constraint;
		}
		public virtual void Z(object S)
		{
			// Storing null drops every constraint for S; a later Register for S starts a fresh
			// list.
			memento.H(S, null);
		}
		/// <summary>
		/// Lists are created lazily, so repeated calls for one key append in call order.
		/// </summary>
		private void Register(object key, UKS constraint)
		{
			MBE list = (MBE)memento.Q(key);
			if (list == null)
			{
				list = new MBE();
				memento.H(key, list);
			}
			list.M(constraint);
		}
	}
}
