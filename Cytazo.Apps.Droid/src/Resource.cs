#pragma warning disable 1591

namespace Cytazo.Apps.Droid {
	
	
	public partial class Resource {
		
		public partial class Layout {
			
			// aapt resource value: 0x7F030000
			public const int Tabbar = 2130903040;
			
			// aapt resource value: 0x7F030001
			public const int Toolbar = 2130903041;
		}
		
		public partial class Mipmap {
			
			// aapt resource value: 0x7F020000
			public const int Logo = 2130837504;
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7F050000
			public const int Click_sound = 2131034112;
		}
	}
}
#pragma warning restore 1591
