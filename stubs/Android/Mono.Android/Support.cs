// Stands in for the Android support libraries (v4 notifications, v7 AppCompat and Toolbar, Design TabLayout and FloatingActionButton).
using System;
using System.Collections.Concurrent;
using Android.Content;
using Android.Graphics;

namespace Android.Support.V4.App
{
	public class NotificationManagerCompat : Java.Lang.Object
	{
		// Every notification posted, with its id, in order (the stand-in's notification shade).
		public static ConcurrentQueue<(int Id, Android.App.Notification Notification)> Posted { get; }
			= new ConcurrentQueue<(int, Android.App.Notification)>();

		public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

		public void Notify(int id, Android.App.Notification notification)
		{
			// Appends on every call, so a repeated id is listed twice; Android replaces the
			// notification already shown under that id.
			Posted.Enqueue((id, notification));
			Console.WriteLine($"[Notification] {notification.ContentTitle}: {notification.ContentText}");
		}
	}

	public static class NotificationCompat
	{
		public abstract class Style : Java.Lang.Object
		{
		}

		public class BigTextStyle : Style
		{
			public string Text { get; private set; }

			public BigTextStyle BigText(string cs)
			{
				Text = cs;
				return this;
			}
		}

		public class Builder : Java.Lang.Object
		{
			readonly Android.App.Notification _notification = new Android.App.Notification();

			public Builder(Context context)
			{
			}

			public Builder SetContentIntent(Android.App.PendingIntent intent)
			{
				_notification.ContentIntent = intent;
				return this;
			}

			public Builder SetContentTitle(string title)
			{
				_notification.ContentTitle = title;
				return this;
			}

			public Builder SetContentText(string text)
			{
				_notification.ContentText = text;
				return this;
			}

			/// <summary>
			/// The flag is ignored here; on Android it makes a tap dismiss the notification.
			/// </summary>
			public Builder SetAutoCancel(bool autoCancel) => this;

			public Builder SetStyle(Style style)
			{
				_notification.BigText = (style as BigTextStyle)?.Text;
				return this;
			}

			public Builder SetSmallIcon(int icon)
			{
				_notification.SmallIcon = icon;
				return this;
			}

			/// <summary>
			/// Returns the same object on each call, so later setters change notifications already
			/// built; Android builds a new one each time.
			/// </summary>
			public Android.App.Notification Build() => _notification;
		}
	}
}

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.App.Activity
	{
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : Android.Views.ViewGroup
	{
		public Toolbar(Context context) : base(context)
		{
		}
	}
}

namespace Android.Support.Design.Widget
{
	public class TabLayout : Android.Views.ViewGroup
	{
		public TabLayout(Context context) : base(context)
		{
		}

		public Color SelectedTabIndicatorColor { get; private set; }

		public void SetSelectedTabIndicatorColor(Color color) => SelectedTabIndicatorColor = color;
	}

	public class FloatingActionButton : Android.Widget.ImageView
	{
		public FloatingActionButton(Context context) : base(context)
		{
		}

		public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
		public int RippleColor { get; set; }

		public void Show() => Visibility = Android.Views.ViewStates.Visible;

		public void Hide() => Visibility = Android.Views.ViewStates.Gone;
	}
}
