// Stand-in for CommunityToolkit.Maui (not served by any registry): written from the project's calls.
namespace CommunityToolkit.Maui.Views;

/// <summary>
/// A header that toggles the visibility of the content below it when tapped.
/// </summary>
[ContentProperty(nameof(Content))]
public class Expander : ContentView
{
    public static readonly BindableProperty HeaderProperty = BindableProperty.Create(
        nameof(Header), typeof(IView), typeof(Expander), propertyChanged: (b, _, _) => ((Expander)b).Update());

    public static new readonly BindableProperty ContentProperty = BindableProperty.Create(
        nameof(Content), typeof(IView), typeof(Expander), propertyChanged: (b, _, _) => ((Expander)b).Update());

    public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(
        nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
        propertyChanged: (b, _, _) => ((Expander)b).Update());

    private readonly VerticalStackLayout layout = new();

    public Expander()
    {
        base.Content = layout;
        var tap = new TapGestureRecognizer();
        // A header tap here only flips IsExpanded, unlike the toolkit's Expander, which also
        // raises ExpandedChanged and runs its Command.
        tap.Tapped += (_, _) => IsExpanded = !IsExpanded;
        headerTap = tap;
    }

    private readonly TapGestureRecognizer headerTap;

    public IView? Header
    {
        get => (IView?)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public new IView? Content
    {
        get => (IView?)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    private void Update()
    {
        layout.Clear();
        if (Header is View header)
        {
            if (!header.GestureRecognizers.Contains(headerTap))
            {
                header.GestureRecognizers.Add(headerTap);
            }
            layout.Add(header);
        }
        if (Content is View content)
        {
            content.IsVisible = IsExpanded;
            layout.Add(content);
        }
    }
}
