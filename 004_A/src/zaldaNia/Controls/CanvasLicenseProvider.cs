using System;
using System.ComponentModel;

namespace zaldaNia.Controls
{
	/// <summary>
	/// The licence provider that <see cref="zaldaNia.Algorithms.Graph"/> names for
	/// <see cref="LicenseManager"/>.
	/// </summary>
	/// <remarks>
	/// This build holds no licence keys and no means to verify one, so the provider never grants a
	/// licence: <see cref="GetLicense"/> finds none, whatever the context, type or instance.
	/// </remarks>
	public class CanvasLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (allowExceptions)
			{
				throw new LicenseException(type, instance, "No valid licence was found for " + (type == null ? null : type.FullName) + ".");
			}
			return null;
		}
	}
}
