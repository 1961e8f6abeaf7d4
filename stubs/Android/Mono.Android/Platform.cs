// Stands in for Xamarin.Forms.Platform.Android: the Forms activity, the platform that shows the app's pages, and the renderer bases.
//
// Host view: Platform.GetRenderer(element) gives the renderer made for a shown element; Platform.Alerts and
// Platform.ActionSheets hold every dialog shown (answer with args.SetResult(...), as the dialog's buttons would).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
	{
		Application _application;
		bool _paused;

		public static int ToolbarResource { get; set; }
		public static int TabLayoutResource { get; set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		protected void LoadApplication(Application application)
		{
			_application = application;
			Application.SetCurrentApplication(application);
			new Platform(this, application);
			application.SendStart();
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (!_paused)
				return;
			_paused = false;
			_application?.SendResume();
		}

		protected override void OnPause()
		{
			base.OnPause();
			_paused = true;
			_application?.SendSleep();
		}
	}

	// Shows the application's pages: the top modal page or MainPage, and inside it the current page of each
	// navigation, tabbed or flyout page. Shown pages are platform-enabled, appear, and each element on them gets
	// its registered renderer; pages no longer shown disappear.
	public class Platform : INavigation
	{
		static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> _renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
		static readonly string[] _pageProperties = { "MainPage", "CurrentPage", "Detail", "Flyout", "Master" };
		readonly Application _application;
		readonly List<Page> _modals = new List<Page>();
		readonly HashSet<ListView> _lists = new HashSet<ListView>();
		List<Page> _shown = new List<Page>();

		public static ConcurrentQueue<AlertArguments> Alerts { get; } = new ConcurrentQueue<AlertArguments>();
		public static ConcurrentQueue<ActionSheetArguments> ActionSheets { get; } = new ConcurrentQueue<ActionSheetArguments>();

		internal Platform(global::Android.App.Activity activity, Application application)
		{
			_application = application;
			application.NavigationProxy.Inner = this;
			application.PropertyChanged += OnPagePropertyChanged;
			MessagingCenter.Subscribe<Page, AlertArguments>(activity, Page.AlertSignalName, (page, args) =>
			{
				if (RootOf(page) != _application)
					return;
				Alerts.Enqueue(args);
				// No dialog appears in this stub: the arguments wait in Alerts for the host to set
				// a result, whereas Xamarin.Forms shows a native AlertDialog.
				Console.WriteLine($"[Alert] {args.Title}: {args.Message}" + Buttons(args.Accept, args.Cancel));
			});
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName, (page, args) =>
			{
				if (RootOf(page) != _application)
					return;
				ActionSheets.Enqueue(args);
				Console.WriteLine($"[ActionSheet] {args.Title}:" + Buttons(args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).ToArray()));
			});
			Refresh();
		}

		public static IVisualElementRenderer GetRenderer(VisualElement element)
			=> _renderers.TryGetValue(element, out var renderer) ? renderer : null;

		static string Buttons(params string[] buttons) => string.Concat(buttons.Where(b => b != null).Select(b => $" [{b}]"));

		static Element RootOf(Element element)
		{
			while (element.Parent != null)
				element = element.Parent;
			return element;
		}

		static void OnMain(Action action)
		{
			if (Looper.IsMainThread)
				action();
			else
				Looper.Post(action);
		}

		static IEnumerable<Page> Shown(Page page)
		{
			if (page == null)
				return Enumerable.Empty<Page>();
			if (page is FlyoutPage flyout)
				return new[] { page }.Concat(Shown(flyout.Flyout)).Concat(Shown(flyout.Detail));
			return new[] { page }.Concat(Shown((page as IPageContainer<Page>)?.CurrentPage));
		}

		void Refresh() => OnMain(() =>
		{
			List<Page> shown;
			lock (_modals)
				shown = Shown(_modals.LastOrDefault() ?? _application.MainPage).ToList();
			foreach (var page in _shown.Except(shown))
			{
				page.PropertyChanged -= OnPagePropertyChanged;
				page.DescendantAdded -= OnDescendantAdded;
				page.SendDisappearing();
			}
			foreach (var page in shown.Except(_shown))
			{
				page.PropertyChanged += OnPagePropertyChanged;
				page.DescendantAdded += OnDescendantAdded;
				Render(page);
			}
			_shown = shown;
			foreach (var page in shown)
				page.SendAppearing();
		});

		void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender == _application && e.PropertyName == "MainPage")
				lock (_modals)
					_modals.Clear();
			if (_pageProperties.Contains(e.PropertyName))
				Refresh();
		}

		void OnDescendantAdded(object sender, ElementEventArgs e) => OnMain(() =>
		{
			var page = e.Element.Parent;
			while (page != null && !(page is Page))
				page = page.Parent;
			if (!(e.Element is Page) && _shown.Contains(page))
				Render(e.Element);
		});

		// Platform-enables the element and the views under it (not the pages under it) and makes their renderers.
		void Render(Element element)
		{
			if (element is VisualElement visual)
			{
				visual.IsPlatformEnabled = true;
				if (GetRenderer(visual) == null)
					CreateRenderer(visual);
			}
			var children = element.LogicalChildren.AsEnumerable();
			if (element is ListView list)
				children = children.Concat(Cells(list));
			foreach (var child in children.Where(c => !(c is Page)).ToList())
				Render(child);
		}

		// The rows a list view shows, made from its items as its renderer would.
		IEnumerable<Cell> Cells(ListView list)
		{
			var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
			if (_lists.Add(list))
			{
				items.CollectionChanged += (s, e) => OnMain(() => Render(list));
				items.GroupedCollectionChanged += (s, e) => OnMain(() => Render(list));
			}
			for (var i = 0; i < items.Count; i++)
			{
				yield return items[i];
				if (list.IsGroupingEnabled)
					foreach (var cell in items.GetGroup(i))
						yield return cell;
			}
		}

		static void CreateRenderer(VisualElement element)
		{
			var type = Registrar.Registered.GetHandlerTypeForObject(element);
			if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
				return;
			try
			{
				var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
				_renderers.AddOrUpdate(element, renderer);
				renderer.SetElement(element);
				((AView)renderer).DispatchWindowVisibilityChanged(global::Android.Views.ViewStates.Visible);
			}
			catch (Exception ex)
			{
				global::Android.App.Application.Crash(ex);
			}
		}

		public IReadOnlyList<Page> ModalStack
		{
			get { lock (_modals) return _modals.ToList(); }
		}

		public IReadOnlyList<Page> NavigationStack => new List<Page>();

		public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

		/// <summary>
		/// The animated flag is ignored and the task is already complete when returned, whereas on
		/// Android the task ends only after the modal page has been presented.
		/// </summary>
		public Task PushModalAsync(Page modal, bool animated)
		{
			lock (_modals)
				_modals.Add(modal);
			Refresh();
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync() => PopModalAsync(true);

		public Task<Page> PopModalAsync(bool animated)
		{
			Page modal;
			lock (_modals)
			{
				modal = _modals.Last();
				_modals.Remove(modal);
			}
			Refresh();
			return Task.FromResult(modal);
		}

		static InvalidOperationException Unsupported(string method)
			=> new InvalidOperationException(method + " is not supported globally on Android, please use a NavigationPage.");

		public void InsertPageBefore(Page page, Page before) => throw Unsupported("InsertPageBefore");
		public Task<Page> PopAsync() => throw Unsupported("PopAsync");
		public Task<Page> PopAsync(bool animated) => throw Unsupported("PopAsync");
		public Task PopToRootAsync() => throw Unsupported("PopToRootAsync");
		public Task PopToRootAsync(bool animated) => throw Unsupported("PopToRootAsync");
		public Task PushAsync(Page root) => throw Unsupported("PushAsync");
		public Task PushAsync(Page root, bool animated) => throw Unsupported("PushAsync");
		public void RemovePage(Page page) => throw Unsupported("RemovePage");
	}

	public interface IVisualElementRenderer
	{
		VisualElement Element { get; }

		void SetElement(VisualElement element);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid(this Color self)
			=> new global::Android.Graphics.Color((byte)(255 * self.R), (byte)(255 * self.G), (byte)(255 * self.B), (byte)(255 * self.A));
	}

	public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
	{
		protected VisualElementRenderer() : base(Forms.Context)
		{
		}

		public TElement Element { get; private set; }

		VisualElement IVisualElementRenderer.Element => Element;

		public void SetElement(VisualElement element)
		{
			var oldElement = Element;
			if (oldElement != null)
				oldElement.PropertyChanged -= OnElementPropertyChanged;
			Element = (TElement)element;
			if (Element != null)
				Element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
		{
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && Element != null)
				Element.PropertyChanged -= OnElementPropertyChanged;
			base.Dispose(disposing);
		}
	}

	public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
	{
		public TNativeView Control { get; private set; }

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
			AddView(control);
		}
	}

	public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);
			if (Control == null && e.NewElement != null)
				SetNativeControl(new global::Android.Widget.TextView(Context));
		}
	}

	public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);
			if (Control == null && e.NewElement != null)
				SetNativeControl(new global::Android.Widget.EditText(Context));
		}
	}

	public class EditorEditText : global::Android.Widget.EditText
	{
		public EditorEditText(global::Android.Content.Context context) : base(context)
		{
		}
	}

	public class EditorRenderer : ViewRenderer<Editor, global::Android.Widget.EditText>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
		{
			base.OnElementChanged(e);
			if (Control == null && e.NewElement != null)
				SetNativeControl(new EditorEditText(Context));
		}
	}

	public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
		{
			base.OnElementChanged(e);
			if (Control == null && e.NewElement != null)
				SetNativeControl(new global::Android.Widget.ImageView(Context));
		}
	}
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
	public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
		{
			base.OnElementChanged(e);
			if (e.OldElement == null)
				AddView(new global::Android.Support.V7.Widget.Toolbar(Context));
		}
	}

	public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
		{
			base.OnElementChanged(e);
			if (e.OldElement == null)
				AddView(new global::Android.Support.Design.Widget.TabLayout(Context));
		}
	}

	/// <summary>
	/// Unlike Xamarin.Forms, whose MasterDetailPageRenderer is a DrawerLayout that builds the
	/// flyout and detail views, this stub only records its element and adds no views.
	/// </summary>
	public class MasterDetailPageRenderer : global::Android.Views.ViewGroup, IVisualElementRenderer
	{
		public MasterDetailPageRenderer() : base(Forms.Context)
		{
		}

		public VisualElement Element { get; private set; }

		public void SetElement(VisualElement element)
		{
			var oldElement = Element;
			Element = element;
			OnElementChanged(oldElement, element);
		}

		protected virtual void OnElementChanged(VisualElement oldElement, VisualElement newElement)
		{
		}
	}
}
