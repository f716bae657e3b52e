// Stand-in for PanCardView (CardsView; not served by any registry): written from the project's calls.
using System.Collections;

namespace PanCardView;

/// <summary>
/// Shows one item of ItemsSource at a time, built from ItemTemplate (a DataTemplateSelector picks per item); a swipe
/// moves to the next or previous item, wrapping around when IsCyclical. IndicatorView names the page's IndicatorView
/// that shows the position.
/// </summary>
public class CarouselView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
        typeof(IEnumerable), typeof(CarouselView), propertyChanged: (b, _, _) => ((CarouselView)b).Update());

    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate),
        typeof(DataTemplate), typeof(CarouselView), propertyChanged: (b, _, _) => ((CarouselView)b).Update());

    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex),
        typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay, propertyChanged: (b, _, _) => ((CarouselView)b).Update());

    public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(nameof(IsCyclical),
        typeof(bool), typeof(CarouselView), false);

    public static readonly BindableProperty IndicatorViewProperty = BindableProperty.Create(nameof(IndicatorView),
        typeof(string), typeof(CarouselView), propertyChanged: (b, _, _) => ((CarouselView)b).Update());

    public CarouselView()
    {
        // Swipes here jump straight to the next or previous item with no animation, unlike
        // PanCardView, where the cards follow the finger's pan and animate between positions.
        var swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
        swipeLeft.Swiped += (_, _) => Move(1);
        var swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
        swipeRight.Swiped += (_, _) => Move(-1);
        GestureRecognizers.Add(swipeLeft);
        GestureRecognizers.Add(swipeRight);
        ParentChanged += (_, _) => Update();
    }

    public IEnumerable? ItemsSource
    {
        get => (IEnumerable?)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public DataTemplate? ItemTemplate
    {
        get => (DataTemplate?)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    public bool IsCyclical
    {
        get => (bool)GetValue(IsCyclicalProperty);
        set => SetValue(IsCyclicalProperty, value);
    }

    public string? IndicatorView
    {
        get => (string?)GetValue(IndicatorViewProperty);
        set => SetValue(IndicatorViewProperty, value);
    }

    private IList Items => ItemsSource?.Cast<object>().ToList() ?? [];

    private void Move(int step)
    {
        var count = Items.Count;
        var index = SelectedIndex + step;
        if (IsCyclical && count > 0)
        {
            index = (index + count) % count;
        }
        if (index >= 0 && index < count)
        {
            SelectedIndex = index;
        }
    }

    private void Update()
    {
        var items = Items;
        var item = SelectedIndex >= 0 && SelectedIndex < items.Count ? items[SelectedIndex] : null;
        var template = ItemTemplate is DataTemplateSelector selector && item is not null ? selector.SelectTemplate(item, this) : ItemTemplate;
        var view = item is null ? null : template?.CreateContent() as View;
        if (view is not null)
        {
            view.BindingContext = item;
        }
        Content = view;

        if (IndicatorView is not null && this.FindByName(IndicatorView) is IndicatorView indicator)
        {
            indicator.Count = items.Count;
            indicator.Position = Math.Max(SelectedIndex, 0);
        }
    }
}
