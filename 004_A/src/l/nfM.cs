using System;
using System.ComponentModel;
namespace l
{
	/// <summary>
	/// Utility class providing some convenience methods.
	/// </summary>
	internal sealed class nfM
	{
		/// <summary>
		/// Adds two angles.
		/// </summary>
		public static double d(double angle1, double angle2)
		{
			double sum = angle1 + angle2;
			// Normalizes into [0, 2π) assuming each input already lies in that range; a single
			// correction is then enough. Example: 5 + 2 = 7 becomes about 0.717.
			if (sum >= 6.283185307179586)
			{
				sum -= 6.283185307179586;
			}
			if (sum < 0)
			{
				sum += 6.283185307179586;
			}

			return sum;
		}

		/// <summary>
		/// Concatenates the string representations of the given objects.
		/// </summary>
		internal static string b(object[] values, char check, short seed)
		{
			// The extra arguments are not used; only the values are joined.
			return string.Concat(values);
		}

		/// <summary>
		/// Calculates the cosine of an angle.
		/// </summary>
		internal static double a(double angle, char check, short seed)
		{
			return Math.Cos(angle);
		}

		/// <summary>
		/// Returns the larger of two values.
		/// </summary>
		internal static double l(double first, double second, char check, short seed)
		{
			return Math.Max(first, second);
		}

		/// <summary>
		/// Retrieves a <see cref="T:System.ComponentModel.License" />
		/// object for the specified type and instance.
		/// </summary>
		internal static License Y<T, TType>(TType type, T instance, char check, short seed) where TType : Type
		{
			// Fails with a LicenseManager exception when no valid license exists for the type.
			return LicenseManager.Validate(type, instance);
		}

		public nfM()
		{
		}
	}
}
