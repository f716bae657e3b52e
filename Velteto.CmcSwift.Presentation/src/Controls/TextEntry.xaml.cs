/*
 * A reusable text input view that exposes Text, Placeholder and MaxLength as bindable properties
 * and colors a bottom line according to focus. The constructor subscribes to the inner entry's
 * Focused and Unfocused events. These handlers set the line to a blue or gray color, both read
 * once from the application's resources.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextEntry : ContentView
    {
        /// <summary>
        /// Defaults to TwoWay, so a binding on Text with no explicit mode also writes the control's
        /// changes back to its source.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                nameof(Text),
                typeof(string),
                typeof(TextEntry),
                null,
                BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(
                nameof(Placeholder),
                typeof(string),
                typeof(TextEntry),
                null,
                BindingMode.TwoWay);

        /// <summary>
        /// Int32.MaxValue as the default means there is effectively no length limit unless one is
        /// set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(
                nameof(MaxLength),
                typeof(int),
                typeof(TextEntry),
                Int32.MaxValue,
                BindingMode.TwoWay);

        /// <summary>
        /// If the resource key is missing, each color keeps the default Color value.
        /// </summary>
        private readonly Color bottomLineGray;
        private readonly Color bottomLineBlue;

        public TextEntry()
        {
            InitializeComponent();

            customEntry.Focused += EntryFocused;
            // Losing focus is routed to Completed, which restores the gray line.
            customEntry.Unfocused += Completed;

            // Application.Current must exist when the control is constructed, and the resource
            // must be a Color, or the cast throws.
            if (Application.Current.Resources.TryGetValue("Color.Slate80", out var color))
            {
                bottomLineGray = (Color)color;
            }

            if (Application.Current.Resources.TryGetValue("Color.FrenchBlue45", out var color2))
            {
                bottomLineBlue = (Color)color2;
            }
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        /// <summary>
        /// Being public, this can also be called directly to show the focused color, whatever the
        /// entry's actual focus.
        /// </summary>
        public void EntryFocused()
        {
            bottomLine.BackgroundColor = bottomLineBlue;
        }

        public void EntryUnfocused()
        {
            bottomLine.BackgroundColor = bottomLineGray;
        }

        private void EntryFocused(object sender, EventArgs e)
        {
            EntryFocused();
        }

        private void Completed(object sender, EventArgs e)
        {
            EntryUnfocused();
        }
    }
}
