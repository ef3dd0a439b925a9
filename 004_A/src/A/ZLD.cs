/*
 * Internal contract with one parameterless void method T; WUM's runners cast items to this
 * contract and call T.
 */
namespace A
{
	internal interface ZLD
	{
		void T();
	}
}
