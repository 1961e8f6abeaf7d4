namespace Cytazo.Apps.Models
{
	/// <summary>
	/// The conference's colours (hex strings) and logo. DrawerBackgroundColor comes without "#".
	/// </summary>
	public class ConferenceStyle
	{
		public string Accent1 { get; set; }

		public string NavBarColor { get; set; }

		public string NavBarTextColor { get; set; }

		public string GroupedHeaderBackgroundColor { get; set; }

		public string GroupedHeaderTextColor { get; set; }

		public string DrawerTextSelectedColor { get; set; }

		public string DrawerTextColor { get; set; }

		public string DrawerBackgroundColor { get; set; }

		public string Logo { get; set; }
	}
}
