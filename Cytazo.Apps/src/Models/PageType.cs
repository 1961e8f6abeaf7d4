/*
 * The pages the drawer can open, used as MasterMenuItem.TargetType.
 */
namespace Cytazo.Apps.Models
{
	public enum PageType
	{
		Social,
		Agenda,
		Speakers,
		Places,
		Visitors,
		Information,
		Questions,
		You,
		Sponsors
	}
}
