/*
 * Public contract of fourteen properties, all read-only except the boolean MQ; U and V are LWQ,
 * while W and J are YQD.
 */
namespace A
{
	public interface QEQ
	{
		QKQ IQ
		{
			get;
		}

		ADQ L
		{
			get;
		}

		WIQ O
		{
			get;
		}

		LWQ U
		{
			get;
		}

		YQD W
		{
			get;
		}

		LWQ V
		{
			get;
		}

		YQD J
		{
			get;
		}

		object R
		{
			get;
		}

		object H
		{
			get;
		}

		object Z
		{
			get;
		}

		bool QQ
		{
			get;
		}

		bool DQ
		{
			get;
		}

		YSQ P
		{
			get;
		}

		bool MQ
		{
			get;
			set;
		}
	}
}
