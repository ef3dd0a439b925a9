/*
 * DQE variant whose constructors take a UQE owner, cast it to TQE and pass every argument to DQE
 * unchanged; an owner that is not a TQE throws InvalidCastException.
 */
namespace A
{
	public class JQE : DQE
	{
		public JQE(RY location, LY size, object parameter, UQE owner) : base(location, size, parameter, (TQE)owner)
		{
		}

		public JQE(RY location, LY size, object parameter, UQE owner, bool flagged) : base(location, size, parameter, (TQE)owner, flagged)
		{
		}

		public JQE(TY orientedBounds, object parameter, UQE owner, bool flagged) : base(orientedBounds, parameter, (TQE)owner, flagged)
		{
		}

		public JQE(TY orientedBounds, object parameter, UQE owner) : base(orientedBounds, parameter, (TQE)owner)
		{
		}
	}
}
