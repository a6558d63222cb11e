/*
 * Item kinds with fixed integer values; featurettes, quick links and events use negative numbers.
 */
namespace LanraZo
{
	public enum ItemType
	{
		Featurette = -3,
		QuickLinks = -2,
		Event = -1,
		News = 0,
		Content = 1,
		SectionPage = 2,
		SectionNewsPage = 3,
		SectionCalendarPage = 4,
		HomePage = 7,
		NewsArchive = 8,
		ExternalContent = 9
	}
}
