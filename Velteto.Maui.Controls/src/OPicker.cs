/*
 * Shows a button that opens the page's action sheet with one entry per ItemsSource item and writes
 * the tapped entry back to SelectedItem. Items become display strings through
 * DisplayItemConverter, or are used as they are when they are strings, and ConvertBack maps a
 * tapped string back to an item. The drop-down image is visible only when there are two or more
 * items. That visibility is recomputed when the template is applied, when ItemsSource is replaced
 * and when the source raises PropertyChanged. SelectedDisplayItem follows SelectedItem.
 */
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Waf.Foundation;

namespace Velteto.Maui.Controls;

/// <summary>
/// OPicker.
/// </summary>
[SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "OPicker needs an IEnumerable? ItemsSource property.")]
public class OPicker : OButton
{
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(OPicker));

    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(OPicker), propertyChanged: (b, _, n) => ((OPicker)b).OnItemsSourceChanged(n));

    public static readonly BindableProperty SelectedItemProperty =
        BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(OPicker), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (b, _, n) => ((OPicker)b).OnSelectedItemChanged(n));

    public static readonly BindableProperty DisplayItemConverterProperty = BindableProperty.Create(
        nameof(DisplayItemConverter),
        typeof(IValueConverter),
        typeof(OPicker));

    /// <summary>
    /// The key stays private, so SelectedDisplayItem can be written only through the private setter
    /// that OnSelectedItemChanged uses.
    /// </summary>
    private static readonly BindablePropertyKey SelectedDisplayItemPropertyKey = BindableProperty.CreateReadOnly(nameof(SelectedDisplayItem), typeof(string), typeof(OPicker), null,
        defaultBindingMode: BindingMode.OneWayToSource);

    public static readonly BindableProperty SelectedDisplayItemProperty = SelectedDisplayItemPropertyKey.BindableProperty;

    public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(OPicker));

    public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(OPicker));

    /// <summary>
    /// Stays null until OnApplyTemplate runs, so UpdateDropDownImageVisibility skips any call made
    /// before then.
    /// </summary>
    private Image dropDownImage;
    /// <summary>
    /// Holds the current source's PropertyChanged subscription so it can be removed when
    /// ItemsSource is replaced; it stays null for sources that do not implement
    /// INotifyPropertyChanged.
    /// </summary>
    private IWeakEventProxy? itemsSourcePropertyChangedProxy;

    public OPicker()
    {
        Clicked += OnClicked;
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public IValueConverter DisplayItemConverter
    {
        get => (IValueConverter)GetValue(DisplayItemConverterProperty);
        set => SetValue(DisplayItemConverterProperty, value);
    }

    public string SelectedDisplayItem
    {
        get => (string)GetValue(SelectedDisplayItemProperty);
        private set => SetValue(SelectedDisplayItemPropertyKey, value);
    }

    public Color ForegroundColor
    {
        get => (Color)GetValue(ForegroundColorProperty);
        set => SetValue(ForegroundColorProperty, value);
    }

    public string FontFamily
    {
        get => (string)GetValue(FontFamilyProperty);
        set => SetValue(FontFamilyProperty, value);
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        dropDownImage = this.GetTemplateChildOrThrow<Image>("dropDownImage");
        UpdateDropDownImageVisibility();
    }

    private async void OnClicked(object? sender, EventArgs e)
    {
        var itemsSource = ItemsSource?.Cast<object>();
        // With no items or a single item there is nothing to choose, so the click does nothing;
        // this is the same rule that hides the drop-down image.
        if (itemsSource is null || itemsSource.Count() <= 1)
            return;

        var page = GetPage();
        if (page is null)
            return;

        // The result is the tapped display string, or the Cancel label or an empty string when the
        // sheet is dismissed, and both of those leave SelectedItem unchanged.
        string result = await page.DisplayActionSheet(Title ?? "", Properties.Resources.Cancel, null, itemsSource.Select(ItemToDisplay).ToArray());
        if (string.IsNullOrEmpty(result) || result == Properties.Resources.Cancel)
            return;

        // A converter can return UnsetValue to report that no item matches, and the selection then
        // stays as it was.
        object newItem = DisplayToItem(result);
        if (newItem != BindableProperty.UnsetValue)
            SelectedItem = newItem;
    }

    private void OnItemsSourceChanged(object newValue)
    {
        // The old subscription is removed before the new source is checked, so at most one source
        // is observed at a time.
        itemsSourcePropertyChangedProxy?.Remove();
        itemsSourcePropertyChangedProxy = null;
        if (newValue is INotifyPropertyChanged newNotifyPropertyChanged)
            itemsSourcePropertyChangedProxy = WeakEvent.PropertyChanged.Add(newNotifyPropertyChanged, OnItemsSourcePropertyChanged);

        UpdateDropDownImageVisibility();
    }

    private void OnItemsSourcePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        UpdateDropDownImageVisibility();
    }

    private void UpdateDropDownImageVisibility()
    {
        if (dropDownImage is null)
            return;
        // Example: two strings make the image visible; one string or a null ItemsSource hides it.
        dropDownImage.IsVisible = ItemsSource is not null && ItemsSource.Cast<object>().Count() > 1;
    }

    private void OnSelectedItemChanged(object? newValue)
    {
        // SelectedDisplayItem is read-only from outside and follows SelectedItem through
        // ItemToDisplay; a null item without a converter clears it.
        SelectedDisplayItem = newValue is null && DisplayItemConverter is null ? null! : ItemToDisplay(newValue);
    }

    private Page? GetPage()
    {
        // Returns null when the control is not in a Window, and OnClicked then does nothing.
        return (this.GetVisualElementWindow() as Window)?.Page;
    }

    private string ItemToDisplay(object? item)
    {
        if (DisplayItemConverter is not null)
            return DisplayItemConverter.Convert(item, typeof(string), null, CultureInfo.CurrentCulture)?.ToString();

        // Without a converter each item must be a string; otherwise this throws when the list is
        // opened or when SelectedItem changes.
        if (item is not string displayItem)
            throw new InvalidOperationException("ItemSource must be a string list or set the DisplayItemConverter.");

        return displayItem;
    }

    private object DisplayToItem(string display)
    {
        if (DisplayItemConverter is not null)
            return DisplayItemConverter.ConvertBack(display, typeof(object), ItemsSource, CultureInfo.CurrentCulture);

        // Without a converter the items are strings, so the tapped text is the item itself.
        return display;
    }
}
