/*
 * A drawer entry bound to the menu list. Only FontAttr and TextColor raise PropertyChanged, so
 * changes to Title, Icon, TargetType or BgColor after binding do not reach the view.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Cytazo.Apps.Models
{
	/// <summary>
	/// A drawer entry; TextColor and FontAttr change when another entry is tapped.
	/// </summary>
	public class MasterMenuItem : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public string Title { get; set; }

		public string Icon { get; set; }

		public PageType TargetType { get; set; }

		public Color BgColor { get; set; }

		FontAttributes _fontAttr;
		public FontAttributes FontAttr {
			get { return _fontAttr; }
			set {
				_fontAttr = value;
				// The name string must match the property name exactly, or bindings will not
				// refresh.
				OnPropertyChanged ("FontAttr");
			}
		}

		Color _textColor;
		public Color TextColor {
			get { return _textColor; }
			set {
				_textColor = value;
				OnPropertyChanged ("TextColor");
			}
		}

		void OnPropertyChanged (string propertyName)
		{
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
		}
	}
}
