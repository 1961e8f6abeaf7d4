/*
 * One answer option of a speaker's question. Only Selected raises PropertyChanged, so bound views
 * follow selection changes, while changes to the id or text are not announced.
 */
using System.ComponentModel;

namespace Cytazo.Apps.Models
{
	public class SpeakerQuestionAlternative : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public int ActivityQuestionForAudienceAlternativeId { get; set; }

		public string Alternative { get; set; }

		bool _selected;
		public bool Selected {
			get { return _selected; }
			set {
				_selected = value;
				PropertyChanged?.Invoke (this, new PropertyChangedEventArgs ("Selected"));
			}
		}
	}
}
