/*
 * Gathers a settings contract: listeners registered through AddListener, AAh items that can be
 * included or excluded, and doubles set per Az item or per YG key through six numbered setters. It
 * also holds a size and an option per key, removal by key, and two readiness checks.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IElementSettings
	{
		void AddListener(INotifiable listener);
		void Include(AAh item);
		bool IsEnabled();
		void Exclude(AAh item);
		bool IsReady();
		void SetValue(Az item, double value);
		void SetFirst(YG key, double value);
		void SetSecond(YG key, double value);
		void SetThird(YG key, double value);
		void SetFourth(YG key, double value);
		void SetFifth(YG key, double value);
		void SetSixth(YG key, double value);
		void SetOption(YG key, AAo option);
		void SetSize(YG node, double width, double height);
		void Remove(YG key);
		/// <summary>
		/// Both factory methods take the owning AAF instance as well as the data, because SAk and
		/// SAl are nested types of AAF.
		/// </summary>
		AAF.SAk CreateFirst(AAF owner, object data);
		AAF.SAl CreateSecond(AAF owner, object data);
	}
}
