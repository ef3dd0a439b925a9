/*
 * Declares a sink that accepts entries of the nested Ajt.SBE type.
 */
namespace E
{
	internal interface IEntryReceiver
	{
		void Receive(Ajt.SBE entry);
	}
}
