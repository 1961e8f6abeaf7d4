// Stands in for Android.Views, Android.Widget, Android.Graphics(.Drawables) and Android.Media: a screen nobody looks at.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		/// <summary>
		/// Nothing lays views out in this stub, so Width and Height stay 0 unless a subclass sets
		/// them; on Android, layout sets them.
		/// </summary>
		public int Width { get; protected set; }
		public int Height { get; protected set; }
		public int ScrollX { get; protected set; }
		public bool HorizontalScrollBarEnabled { get; set; } = true;
		public float Elevation { get; set; }
		public bool FitsSystemWindows { get; private set; }
		public LayerType LayerType { get; private set; }
		public Drawable Background { get; private set; }
		public Color BackgroundColor { get; private set; }
		public ViewStates Visibility { get; set; }

		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler Click;

		// A tap on the view, as the user's finger would give: true when a click handler ran.
		public bool PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;

		public void SetBackgroundColor(Color color) => BackgroundColor = color;

		public void SetFitsSystemWindows(bool fitSystemWindows) => FitsSystemWindows = fitSystemWindows;

		public void SetLayerType(LayerType layerType, Paint paint) => LayerType = layerType;

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		public virtual void Draw(Canvas canvas) => OnDraw(canvas);

		protected virtual void OnWindowVisibilityChanged(ViewStates visibility)
		{
		}

		public virtual void DispatchWindowVisibilityChanged(ViewStates visibility) => OnWindowVisibilityChanged(visibility);

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}
	}

	public class ViewGroup : View
	{
		readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public int ChildCount => _children.Count;

		public View GetChildAt(int index) => _children[index];

		public void AddView(View child) => _children.Add(child);

		protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
		{
			child.Draw(canvas);
			return false;
		}

		public override void DispatchWindowVisibilityChanged(ViewStates visibility)
		{
			base.DispatchWindowVisibilityChanged(visibility);
			foreach (var child in _children)
				child.DispatchWindowVisibilityChanged(visibility);
		}
	}

	public class Window : Java.Lang.Object
	{
		public Color StatusBarColor { get; private set; }

		public void SetStatusBarColor(Color color) => StatusBarColor = color;
	}

	public class MotionEvent : Java.Lang.Object
	{
		public MotionEventActions Action { get; set; }
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2
	}

	[Flags]
	public enum GravityFlags
	{
		Center = 17
	}

	public enum LayerType
	{
		None = 0,
		Software = 1
	}

	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object
	{
	}
}

namespace Android.Widget
{
	public class TextView : Android.Views.View
	{
		public TextView(Context context) : base(context)
		{
		}

		public Typeface Typeface { get; set; }
		public PaintFlags PaintFlags { get; set; }
		public Android.Views.GravityFlags Gravity { get; set; }
		public string Hint { get; set; }
		public Color HintTextColor { get; private set; }

		public void SetHintTextColor(Color color) => HintTextColor = color;
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}
	}

	public class ImageView : Android.Views.View
	{
		public ImageView(Context context) : base(context)
		{
		}

		public Drawable Drawable { get; private set; }

		public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
	}

	public class HorizontalScrollView : Android.Views.View
	{
		public HorizontalScrollView(Context context) : base(context)
		{
		}

		/// <summary>
		/// Jumps ScrollX straight to x, with no animation, no clamping to the content's width, and
		/// y ignored; Android's SmoothScrollTo animates and keeps the position within the
		/// scrollable range.
		/// </summary>
		public void SmoothScrollTo(int x, int y) => ScrollX = x;
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public class Toast : Java.Lang.Object
	{
		public static ConcurrentQueue<string> Shown { get; } = new ConcurrentQueue<string>();

		string _text;

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };

		public void Show()
		{
			Shown.Enqueue(_text);
			Console.WriteLine("[Toast] " + _text);
		}
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int r, int g, int b, int a)
		{
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
			A = (byte)a;
		}

		public byte R { get; }
		public byte G { get; }
		public byte B { get; }
		public byte A { get; }

		public static Color White => new Color(255, 255, 255, 255);

		public static implicit operator int(Color c) => c.A << 24 | c.R << 16 | c.G << 8 | c.B;
	}

	[Flags]
	public enum PaintFlags
	{
		UnderlineText = 8
	}

	// Nothing is drawn on the stand-in's screen.
	public class Canvas : Java.Lang.Object
	{
		int _saves;

		public int Save() => ++_saves;

		public bool ClipPath(Path path) => true;

		public void Restore() => _saves--;

		public void DrawPath(Path path, Paint paint)
		{
		}
	}

	public class Path : Java.Lang.Object
	{
		public void AddCircle(float x, float y, float radius, Direction dir)
		{
		}

		public enum Direction
		{
			Cw = 0,
			Ccw = 1
		}
	}

	public class Paint : Java.Lang.Object
	{
		public bool AntiAlias { get; set; }
		public float StrokeWidth { get; set; }
		public Color Color { get; set; }
		public Style PaintStyle { get; private set; }

		public void SetStyle(Style style) => PaintStyle = style;

		public enum Style
		{
			Fill = 0,
			Stroke = 1
		}
	}

	public class Typeface : Java.Lang.Object
	{
		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
		{
			try { mgr.Open(path).Dispose(); }
			catch (IOException) { throw new Java.Lang.RuntimeException("Font asset not found " + path); }
			return new Typeface();
		}
	}

	public class Matrix : Java.Lang.Object
	{
		public float Rotation { get; private set; }

		public bool PostRotate(float degrees)
		{
			Rotation = (Rotation + degrees) % 360;
			return true;
		}
	}

	// An encoded image: the stand-in keeps the file's bytes and reads its size from the PNG or JPEG header.
	public class Bitmap : Java.Lang.Object
	{
		byte[] _data;

		public int Width { get; private set; }
		public int Height { get; private set; }
		public bool IsRecycled { get; private set; }

		public void Recycle() => IsRecycled = true;

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
			=> new Bitmap { _data = src._data, Width = dstWidth, Height = dstHeight };

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			// Here x, y and filter are ignored and only the angle counts: any angle that is not a
			// multiple of 180 swaps the sizes (90, 270 or even 45 turns 40 by 30 into 30 by 40),
			// whereas Android crops at x, y and sizes the result to the turned region's bounds.
			var turned = m.Rotation % 180 != 0;
			return new Bitmap { _data = source._data, Width = turned ? height : width, Height = turned ? width : height };
		}

		public async Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
		{
			// Writes the bytes the bitmap was decoded from, whatever the format and quality and
			// after any scaling or turning; Android encodes the bitmap's current pixels.
			await stream.WriteAsync(_data, 0, _data.Length);
			return true;
		}

		internal static Bitmap Decode(byte[] data)
		{
			// Only PNG and JPEG headers give a bitmap here and any other data gives null, where
			// Android's decoder also reads formats such as GIF, WebP and BMP.
			if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
				return new Bitmap { _data = data, Width = BigEndian(data, 16, 4), Height = BigEndian(data, 20, 4) };
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
				return null;
			// JPEG: walk the segments to the start-of-frame marker holding height and width.
			for (var i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
				if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xCF && data[i + 1] != 0xC4 && data[i + 1] != 0xC8 && data[i + 1] != 0xCC)
					return new Bitmap { _data = data, Width = BigEndian(data, i + 7, 2), Height = BigEndian(data, i + 5, 2) };
			return null;
		}

		static int BigEndian(byte[] data, int offset, int count)
		{
			var value = 0;
			for (var i = 0; i < count; i++)
				value = value << 8 | data[offset + i];
			return value;
		}

		public enum CompressFormat
		{
			Jpeg = 0,
			Png = 1
		}
	}

	public static class BitmapFactory
	{
		public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length)
			=> Task.Run(() => Bitmap.Decode(new ReadOnlySpan<byte>(data, offset, length).ToArray()));

		public static Task<Bitmap> DecodeFileAsync(string pathName)
			=> Task.Run(() => File.Exists(pathName) ? Bitmap.Decode(File.ReadAllBytes(pathName)) : null);
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
	}
}

namespace Android.Media
{
	public class MediaPlayer : Java.Lang.Object
	{
		// The raw resource ids started, in order: the stand-in has no speaker, so a sound completes as it starts.
		public static ConcurrentQueue<int> Played { get; } = new ConcurrentQueue<int>();

		// Players created and not yet released.
		public static int Held => _held;

		static int _held;
		int _resid;

		public event EventHandler Completion;

		public static MediaPlayer Create(Context context, int resid)
		{
			System.Threading.Interlocked.Increment(ref _held);
			return new MediaPlayer { _resid = resid };
		}

		public void Start()
		{
			Played.Enqueue(_resid);
			Completion?.Invoke(this, EventArgs.Empty);
		}

		public void Release() => System.Threading.Interlocked.Decrement(ref _held);
	}

	public enum Orientation
	{
		Undefined = 0,
		Normal = 1,
		Rotate180 = 3,
		Rotate90 = 6,
		Rotate270 = 8
	}

	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";

		public ExifInterface(string filename)
		{
			if (!File.Exists(filename))
				throw new FileNotFoundException(filename);
		}

		// The stand-in reads no EXIF tags: every photo is upright.
		public int GetAttributeInt(string tag, int defaultValue) => defaultValue;
	}
}
