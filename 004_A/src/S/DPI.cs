/*
 * Counts how often each port listed in an RD record has been used. B first looks for a DPI in the
 * map found under key q, and only builds a new one from the RD found under RD.m when none is
 * there, storing it back if that map exists. Y records uses, and b and a compare those counts with
 * each entry's N.
 */
using DLI;

namespace S
{
	using eR.b.C;

	using IDictionary = System.Collections.IDictionary;

    internal sealed class DPI
	{
		private readonly KP m_usage;
		private RD m_portData;

		private DPI(RD pData)
		{
			m_portData = pData;
			m_usage = new Ks();
		}

		internal static readonly object q = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
		/// <summary>
		/// Returns null when neither the cache nor the RD lookup gives an entry for nF.
		/// </summary>
		public static DPI B(eP nF)
		{
			DPI x_npi;
			Kq x_npi_map = (Kq) nF.E.Od(q);
			if (x_npi_map == null)
			{
				x_npi = null;
			}
			else
			{
				x_npi = (DPI) x_npi_map.u(nF);
			}
			if (x_npi == null)
			{
				Db c = nF.E.Od(RD.m);
				if (c != null)
				{
					RD x_np_data = (RD)c.u(nF);
					if (x_np_data != null)
					{
						x_npi = new DPI(x_np_data);
						if (x_npi_map != null)
						{
							x_npi_map.h(nF, x_npi);
						}
					}
				}
			}
			return x_npi;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public eI b()
		{
			KD pool = new KD();
			if (m_portData != null)
			{
				Re pPort;
				System.Nullable<int> x_count;
				ez x_iter;
				RD.Xd x_info;

				// Lists ports that have no count yet or whose N is greater than eC.X of their
				// count. With N = 2, a port used once is listed here, and a port used twice goes
				// to a instead.
				x_iter = m_portData.A;
				while (x_iter.L)
				{
					x_info = (RD.Xd) x_iter.e();
					pPort = x_info.h;
					x_count = (System.Nullable<int>) m_usage.Ox(pPort);

					if (x_count.HasValue)
					{
						if (x_info.N <= eC.X(x_count.Value))
						{
							continue;
						}
					}
					pool.Add(pPort);
				}
			}
			return pool;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public eI a()
		{
			KD pool = new KD();
			if (m_portData != null)
			{
				Re pPort;
				System.Nullable<int> x_count;
				ez x_iter;
				RD.Xd x_info;

				// Lists exactly the ports that b leaves out: counted ports whose N is at most eC.X
				// of the count.
				x_iter = m_portData.A;
				while (x_iter.L)
				{
					x_info = (RD.Xd) x_iter.e();
					pPort = x_info.h;
					x_count = (System.Nullable<int>) m_usage.Ox(pPort);

					if (!x_count.HasValue)
					{
						continue;
					}
					if (x_info.N > eC.X(x_count.Value))
					{
						continue;
					}
					pool.Add(pPort);
				}
			}
			return pool;
		}

		/// <summary>
		/// The first use stores 1, and each later use stores eC.X of the stored value plus one.
		/// </summary>
		public void Y(Re pPort)
		{
			if (m_usage.OV(pPort))
			{
				System.Nullable<int> val = (System.Nullable<int>) m_usage.Ox(pPort);
				m_usage.N(pPort, eC.X(val.Value) + 1);
			}
			else
			{
				m_usage.N(pPort, 1);
			}
		}
	}
}
