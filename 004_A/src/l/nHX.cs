/*
 * Directed link from a source nHa to a target nHa that can sit in an nHw list. It keeps its list
 * node so F can unlink it and flag it removed.
 */
namespace l
{
	internal sealed class nHX : nHe
	{
		private nHa source;
		private nHa target;
		private nHw listNode;
		private bool removed;
		internal nHX(nHa source, nHa target)
		{
			this.source = source;
			this.target = target;
		}
		public override string ToString()
		{
			// Text is the source's OQ, "^", the target's OQ, then y when set, so values 3 and 7
			// without y give "3^7".
			if (base.y != null)
			{
				object[] parts = new object[5];
				parts[0] = this.OQ();
				parts[1] = "^";
				parts[2] = this.target.OQ();
				parts[3] = ": ";
				parts[4] = gO.v<object>(base.y, 'ˎ', 657);
				return nfM.b(parts, '\u0080', 182);
			}
			return string.Concat(new object[]
			{
				this.OQ(),
				"^",
				this.target.OQ()
			});
		}
		internal override string OU()
		{
			return nUj.A<object, object, object>(this.OQ(), "^", this.target.OQ(), 'ǂ', 'Ƨ');
		}
		internal override nHa Oa()
		{
			return this.source;
		}
		internal nHa J()
		{
			return this.target;
		}
		internal void A()
		{
			base.y.F();
			if (this.target != null)
			{
				this.target.L().L();
			}
		}
		internal void F()
		{
			// listNode is cleared after unlinking, so a second F call sets the flag but skips the
			// unlink.
			this.removed = true;
			if (this.listNode != null)
			{
				this.listNode.q();
			}
			this.listNode = null;
		}
		internal void G()
		{
			// Only the flag is reset; no list link is restored here.
			this.removed = false;
		}
		internal void gg(nHw node)
		{
			this.listNode = node;
		}
		internal override int OQ()
		{
			return this.source.OQ();
		}
		internal bool gg(int value)
		{
			// Uses the target's v(), so a v() of 2 against value 3 gives true.
			return this.target.v() < value;
		}
		internal bool P(int value)
		{
			return this.target.v() == value;
		}
		internal override bool OT()
		{
			return this.removed;
		}
	}
}
