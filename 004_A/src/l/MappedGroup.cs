/*
 * Wraps an inner group and a mapper, both set through the a overloads. The it, iu, iw and ix calls
 * forward to the inner group, while iv and every cursor item pass the inner result through
 * mapper.TU.
 */
#pragma warning disable
namespace l
{
	/// <summary>
	/// A group that delegates to an inner group and maps the returned items.
	/// </summary>
	internal abstract class MappedGroup : niO
	{
		protected niT inner;
		protected nil mapper;

		public MappedGroup()
		{
		}

		public virtual niT c()
		{
			return inner;
		}

		public virtual void a(niT value)
		{
			inner = value;
		}

		public virtual nil b()
		{
			return mapper;
		}

		public virtual void a(nil value)
		{
			mapper = value;
		}

		public virtual ng it()
		{
			ng cursor = inner.it();
			return new MappedGroup.MappedCursor(this, cursor);
		}

		public virtual int iu()
		{
			return inner.iu();
		}

		public virtual niO iv()
		{
			niT parent = (niT)inner.iv();
			// The mapped parent is cast to niO, so TU must return an niO here or the cast throws.
			return (niO)mapper.TU(parent);
		}

		public virtual bool iw()
		{
			return inner.iw();
		}

		public virtual bool ix()
		{
			return inner.ix();
		}

		internal sealed class MappedCursor : ng
		{
			internal ng cursor;
			private readonly MappedGroup owner;

			public MappedCursor(MappedGroup owner, ng cursor)
			{
				this.owner = owner;
				this.cursor = cursor;
			}

			/// <summary>
			/// Movement and size calls go straight to the wrapped cursor.
			/// </summary>
			public void e()
			{
				cursor.e();
			}

			public bool Ok
			{
				get
				{
					return cursor.r;
				}
			}

			public void U()
			{
				cursor.U();
			}

			public int Size
			{
				get
				{
					return cursor.V;
				}
			}

			public void Q()
			{
				cursor.Q();
			}

			public void T()
			{
				cursor.T();
			}

			public object Current
			{
				get
				{
					// Mapping happens on each read and uses the owner's current mapper, so a
					// mapper set after the cursor was made still applies.
					niT item = (niT)cursor.t;
					return owner.mapper.TU(item);
				}
			}

			bool ng.r { get { return Ok; } }

			int ng.V { get { return Size; } }

			object ng.t { get { return Current; } }
		}
	}
}
#pragma warning restore
