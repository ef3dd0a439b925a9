using System;

namespace A
{
	/// <summary>
	/// Gives index based access to the integer values of a map.
	/// </summary>
	public class LAE : OBE
	{
	    private PAE objectData;

        private OBE _map;
        private GBE _getter;
	
		/// <summary>	 
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="map">
		/// The map used for reading and writing values.
		/// </param>
	    public LAE(WBE map) : this(map, map)
	    {
	    }
        
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="map">
		/// The map used for reading and writing values.
		/// </param>
	    public LAE(IEE map) : this(map, map)
	    {
	    }

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="map">
		/// The map used for reading and writing values.
		/// </param>
	    public LAE(XBE map) : this(map, map)
	    {
	    }
        
        /// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="getter">
		/// The target that values are written to.
		/// </param>
		/// <param name="map">
		/// The map that values are read from.
		/// </param>
        public LAE(GBE getter, OBE map)
        {
            this.objectData = new PAE(this);
            this._map = map;
            this._getter = getter;
        }

		/// <summary>
		/// Returns an object that provides access to the value for the given key.
		/// </summary>
		/// <remarks>
		/// The same accessor instance is returned for every key.
		/// </remarks>
		/// <param name="key">the key for which the accessor is returned</param>
		/// <returns>
		/// the accessor for the specified <code>key</code>
		/// </returns>
		public virtual object Q(object key)
		{
		    // The one shared accessor is redirected to each new key, so an accessor obtained
		    // earlier then points at the latest key.
		    objectData.S = key;
		    return objectData;
		}
		
		/// <summary>
		/// Always returns <code>false</code>.
		/// </summary>
		public virtual bool M(object key)
		{
			return false;
		}
		
		public virtual double D(object key)
		{
			return 0.0;
		}
		
		public virtual int J(object key)
		{
			return 0;
		}
		
		internal sealed class PAE : BAE
		{
		    internal Object S;

		    private readonly LAE owner;

		    internal PAE(LAE owner)
		    {
		        this.owner = owner;
		    }

		    public int L
		    {
		        get
		        {
		            // Reading needs both a key and a map, and writing needs a key and a getter.
		            // Otherwise InvalidOperationException is thrown.
		            if (S == null || owner._map == null)
		            {
		                throw new InvalidOperationException();
		            }
		            return owner._map.J(S);
		        }
		        set
		        {
		            if (S == null || owner._getter == null)
		            {
		                throw new InvalidOperationException();
		            }
		            owner._getter.G(S, value);
		        }
		    }

		    public bool T()
		    {
		        return (S != null && owner._map != null);
		    }
		}
	}
}
