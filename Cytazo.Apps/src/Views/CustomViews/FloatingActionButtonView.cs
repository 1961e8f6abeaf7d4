using System;
using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A round floating button drawn by the platform renderer, which calls Clicked when it is
    /// tapped and sets Show to show (true) or hide (false) the button.
    /// </summary>
    public class FloatingActionButtonView : View
    {
        public static readonly BindableProperty ImageNameProperty =
            BindableProperty.Create(nameof(ImageName), typeof(string), typeof(FloatingActionButtonView), string.Empty);

        public static readonly BindableProperty ColorNormalProperty =
            BindableProperty.Create(nameof(ColorNormal), typeof(Color), typeof(FloatingActionButtonView), Color.Default);

        public static readonly BindableProperty ColorPressedProperty =
            BindableProperty.Create(nameof(ColorPressed), typeof(Color), typeof(FloatingActionButtonView), Color.Default);

        public static readonly BindableProperty ColorRippleProperty =
            BindableProperty.Create(nameof(ColorRipple), typeof(Color), typeof(FloatingActionButtonView), Color.Default);

        public static readonly BindableProperty ClickedProperty =
            BindableProperty.Create(nameof(Clicked), typeof(Action<object, EventArgs>), typeof(FloatingActionButtonView));

        /// <summary>
        /// The file name of the icon drawn on the button.
        /// </summary>
        public string ImageName
        {
            get { return (string)GetValue(ImageNameProperty); }
            set { SetValue(ImageNameProperty, value); }
        }

        public Color ColorNormal
        {
            get { return (Color)GetValue(ColorNormalProperty); }
            set { SetValue(ColorNormalProperty, value); }
        }

        public Color ColorPressed
        {
            get { return (Color)GetValue(ColorPressedProperty); }
            set { SetValue(ColorPressedProperty, value); }
        }

        public Color ColorRipple
        {
            get { return (Color)GetValue(ColorRippleProperty); }
            set { SetValue(ColorRippleProperty, value); }
        }

        public Action<object, EventArgs> Clicked
        {
            get { return (Action<object, EventArgs>)GetValue(ClickedProperty); }
            set { SetValue(ClickedProperty, value); }
        }

        /// <summary>
        /// Null until the platform renderer has created the native button.
        /// </summary>
        public Action<bool> Show { get; set; }
    }
}
