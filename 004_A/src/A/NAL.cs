namespace A
{
	using zaldaNia.jalsaTro.Algorithms;
	
	/// <summary>
	/// Simple implementation of a node label.
	/// </summary>
	public class NAL : YAL
	{
		private JOL model;
		private object parameter;
		private YF node;
		private SH box;
		
		/// <summary>
		/// Construct a new node label.
		/// </summary>
		public NAL( JOL model, object parameter, RH box, YF node ) 
		{
			this.model = model;
			this.parameter = parameter;
			this.node = node;
			// Copies the given box, while the other constructor keeps the passed SH itself.
			this.box = new SH( box );
		}
		
		/// <summary>
		/// Construct a new node label.
		/// </summary>
		public NAL( JOL model, object parameter, SH box, YF node ) 
		{
			this.model = model;
			this.parameter = parameter;
			this.box = box;
			this.node = node;
		}
		
		public virtual RH Z 
		{
			get 
			{ 
				// Reads from the box, so moving the box changes this value.
				return box.G;
			}
		}
		
		public virtual SH P 
		{
			get 
			{ 
				return box;
			}
		}
		
		public virtual JOL K 
		{
			get 
			{ 
				return model;
			}
		}
		
		public virtual object O 
		{
			get 
			{
				return parameter;
			}
			set 
			{
				parameter = value;
			}
		}
		
		public virtual YF T 
		{
			get 
			{ 
				return node;
			}
		}
	}
}
