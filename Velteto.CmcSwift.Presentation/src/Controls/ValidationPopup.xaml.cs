using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Velteto.CmcSwift.Presentation.Views;

namespace Velteto.CmcSwift.Presentation.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidationPopup : ContentView
    {
        public static readonly BindableProperty ErrorTextProperty =
           BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(ValidationPopup), default(string),
               defaultBindingMode: BindingMode.TwoWay);

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }
        public ValidationPopup()
        {
            InitializeComponent();
        }

        public void Show()
        {
            var grid = GetCurrentPageGrid();

            var rowCount = grid.RowDefinitions.Count;
            // With zero or one row definitions no span is set, so the popup sits in row 0.
            if (rowCount > 1)
                Grid.SetRowSpan(this, rowCount); // Otherwise error popup only displays in the row it should have been

            grid.Children.Add(this);
        }

        public void Close()
        {
            // Close must follow Show; if the popup has no Grid parent, the cast throws.
            var grid = (Grid)Parent;

            grid.Children.Remove(this);
        }

        static Grid GetCurrentPageGrid()
        {
            // Throws InvalidCastException unless MainPage is a ShellView showing a ContentPage.
            var shell = (ShellView)Xamarin.Forms.Application.Current.MainPage;
            var currentPage = (ContentPage)shell.CurrentPage;

            if (currentPage.Content is Grid pageGrid)
                return pageGrid;

            // Pages content within a ScrollView, which has only one child. The Grid we need is the child of that ScrollView which is the child of the page.
            var view = currentPage.Content;
            // The search descends at most ten levels, following only the first View child at each
            // level; a deeper or differently branched Grid is not found and the loop ends in the
            // exception below.
            for (var i = 0; i < 10; i++) // To Prevent Infinite Loop
            {
                var children = view.LogicalChildren;

                var grid = children.OfType<Grid>().FirstOrDefault();
                if (grid != null)
                    return grid;

                // If a level has no View child, view becomes null and the next LogicalChildren
                // access throws NullReferenceException instead of the ArgumentException.
                view = children.OfType<View>().FirstOrDefault();
            }

            throw new ArgumentException("No Grid panel could be found to position the validation popup.");
        }
    }
}
