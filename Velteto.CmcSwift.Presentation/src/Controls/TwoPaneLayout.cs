/*
 * Lays out two views in a grid, either stacked in one column or side by side. Assigning Pane1 or
 * Pane2 adds the view to the grid's children and subscribes to its property changes. UpdateLayout
 * then picks a LayoutState from visibility and width and moves Pane2 between cells. Arranging the
 * grid and changes to a pane's IsVisible or Width schedule a deferred recompute, which only
 * touches the grid when the state changes; the bindable properties here force a rebuild.
 */
#nullable enable
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Velteto.CmcSwift.Presentation.Controls;

[ContentProperty(nameof(Pane1))]
public class TwoPaneLayout : Grid {
  public static readonly BindableProperty Pane1Property =
    BindableProperty.Create(
        nameof(Pane1), typeof(View), typeof(TwoPaneLayout), defaultValue: null,
        propertyChanged: static (be, o, n) => ((TwoPaneLayout)be).OnPanePropertyChanged(o, n));
  public static readonly BindableProperty Pane2Property =
    BindableProperty.Create(
        nameof(Pane2), typeof(View), typeof(TwoPaneLayout), defaultValue: null,
        propertyChanged: static (be, o, n) => ((TwoPaneLayout)be).OnPanePropertyChanged(o, n));
  public static readonly BindableProperty TwoPaneModeWidthProperty =
    BindableProperty.Create(
        nameof(TwoPaneModeWidth), typeof(double), typeof(TwoPaneLayout), defaultValue: double.PositiveInfinity,
        propertyChanged: static (be, _, _) => ((TwoPaneLayout)be).UpdateLayout(forceUpdate: true));
  public static readonly BindableProperty HorizontalSpacingProperty =
    BindableProperty.Create(
        nameof(HorizontalSpacing), typeof(double), typeof(TwoPaneLayout), defaultValue: 0.0,
        propertyChanged: static (be, _, _) => ((TwoPaneLayout)be).UpdateLayout(forceUpdate: true));
  public static readonly BindableProperty VerticalSpacingProperty =
    BindableProperty.Create(
        nameof(VerticalSpacing), typeof(double), typeof(TwoPaneLayout), defaultValue: 0.0,
        propertyChanged: static (be, _, _) => ((TwoPaneLayout)be).UpdateLayout(forceUpdate: true));

  private LayoutState state;

  public TwoPaneLayout() {
    // Two auto rows and a star column with a zero-width second column give the stacked layout;
    // Pane1 keeps the default row 0 and column 0 in both layouts.
    RowDefinitions = new RowDefinitionCollection
    {
      new RowDefinition(GridLength.Auto),
      new RowDefinition(GridLength.Auto),
    };
    ColumnDefinitions = new ColumnDefinitionCollection
    {
      new ColumnDefinition(GridLength.Star),
      new ColumnDefinition(new GridLength(0)),
    };
  }

  public View? Pane1 {
    get => (View?)GetValue(Pane1Property);
    set => SetValue(Pane1Property, value);
  }

  public View? Pane2 {
    get => (View?)GetValue(Pane2Property);
    set => SetValue(Pane2Property, value);
  }

  public double TwoPaneModeWidth {
    get => (double)GetValue(TwoPaneModeWidthProperty);
    set => SetValue(TwoPaneModeWidthProperty, value);
  }

  public double HorizontalSpacing {
    get => (double)GetValue(HorizontalSpacingProperty);
    set => SetValue(HorizontalSpacingProperty, value);
  }

  public double VerticalSpacing {
    get => (double)GetValue(VerticalSpacingProperty);
    set => SetValue(VerticalSpacingProperty, value);
  }

  /// <summary>
  /// Unforced calls skip an invisible layout and return early when the state is unchanged.
  /// </summary>
  void UpdateLayout(bool forceUpdate = false) {
    if (!IsVisible && !forceUpdate) {
      return;
    }

    var oldState = state;
    var (hasPane1, isPane1Visible) = IsPaneVisible(Pane1);
    var (hasPane2, isPane2Visible) = IsPaneVisible(Pane2);
    if (!IsVisible) {
      state = LayoutState.Normal;
    }
    else if (hasPane1 && !isPane1Visible) {
      state = LayoutState.Pane1Hidden;
    }
    else if (hasPane2 && !isPane2Visible) {
      state = LayoutState.Pane2Hidden;
    }
    else {
      // The Width is checked before comparing because it can be infinite or NaN. For example, with
      // TwoPaneModeWidth 600, a Width of 800 gives Wide and 500 gives Normal.
      state = (!double.IsInfinity(Width) && !double.IsNaN(Width)) && Width > TwoPaneModeWidth
              ? LayoutState.Wide
              : LayoutState.Normal;
    }

    if (!forceUpdate && oldState == state) {
      return;
    }

    var columnDefinitions = ColumnDefinitions;
    switch (state) {
      case LayoutState.Normal:
      case LayoutState.Pane1Hidden:
      case LayoutState.Pane2Hidden: {
        // Stacked states put Pane2 under Pane1 and collapse the second column.
        if (Pane2 is not null) {
          SetRow((BindableObject)Pane2, 1);
          SetColumn((BindableObject)Pane2, 0);
        }

        columnDefinitions[1].Width = new(0);
        break;
      }

      case LayoutState.Wide: {
        // Wide puts Pane2 beside Pane1 in row 0 and lets both columns share the width equally.
        SetRow((BindableObject)Pane2, 0);
        SetColumn((BindableObject)Pane2, 1);
        columnDefinitions[1].Width = GridLength.Star;
        break;
      }
    }

    // Spacing applies only between panes that actually share a row or column, so hidden-pane
    // states get no gap.
    RowSpacing = state == LayoutState.Normal ? VerticalSpacing : 0;
    ColumnSpacing = state == LayoutState.Wide ? HorizontalSpacing : 0;
  }

  void OnPanePropertyChanged(object oldValue, object newValue) {
    // The old view is unsubscribed and removed so a replaced pane stops triggering updates and
    // leaves the grid.
    if (oldValue is View view) {
      view.PropertyChanged -= PanePropertyChanged;
      Children.Remove(view);
    }

    if (newValue is View view2) {
      view2.PropertyChanged += PanePropertyChanged;
      Children.Add(view2);
    }

    UpdateLayout(forceUpdate: true);
  }

  void PanePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) {
    if (e.PropertyName is "IsVisible" or "Width") {
      DelayUpdateLayout();
    }
  }

  /// <summary>
  /// Every arrange pass schedules a recompute. Because the update is not forced, the grid changes
  /// only when the state differs.
  /// </summary>
  protected override Size ArrangeOverride(Rect bounds) {
    DelayUpdateLayout();
    return base.ArrangeOverride(bounds);
  }

  async void DelayUpdateLayout() {
    // Yielding defers the update until after the current call returns, so rows and columns are not
    // changed while the arrange is still running.
    await Task.Yield();
    UpdateLayout();
  }

  /// <summary>
  /// A pane counts as visible only when IsVisible is true and its measured size has a positive
  /// width and height. An unmeasured pane of size 0 counts as hidden.
  /// </summary>
  static (bool hasPane, bool isVisible) IsPaneVisible(View? pane) {
    if (pane is null) {
      return (false, false);
    }

    var size = pane.DesiredSize;
    return size is { Width   : > 0,
                     Height  : > 0,
                     }
                    && pane.IsVisible
             ? (true, true)
             : (true, false);
  }

  enum LayoutState {
    Normal,
    Pane1Hidden,
    Pane2Hidden,
    Wide,
  }
}
