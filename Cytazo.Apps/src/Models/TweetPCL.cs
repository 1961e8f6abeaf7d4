/*
 * A tweet shaped for a list cell. TitleDisplay, SubtitleDisplay, DateDisplay and SubtitleColor are
 * computed from the stored fields each time they are read.
 */
using System;
using Humanizer;
using Xamarin.Forms;

namespace Cytazo.Apps.Models
{
	public class TweetPCL
	{
		public string TweetedImage { get; set; }

		public string ScreenName { get; set; }

		public string Text { get; set; }

		public string Name { get; set; }

		public DateTime CreatedDate { get; set; }

		public string Url { get; set; }

		public string Image { get; set; }

		public string TitleDisplay {
			get { return Name; }
		}

		public string SubtitleDisplay {
			get { return "@" + ScreenName; }
		}

		public Color SubtitleColor {
			// Falls back to black when Accent1 is null; CurrentConference and its Style must
			// already be set.
			get { return Color.FromHex (App.Context.CurrentConference.Style.Accent1 ?? "#000000"); }
		}

		public string DateDisplay {
			get { return CreatedDate.Humanize (); }
		}

		public bool HasImage {
			get { return !string.IsNullOrEmpty (TweetedImage); }
		}

		public ImageSource TweetedImageUri {
			// HasImage only rules out null and empty strings, so new Uri still throws on a
			// relative or malformed value.
			get { return HasImage ? ImageSource.FromUri (new Uri (TweetedImage)) : null; }
		}
	}
}
