/*
 * A three-row grid for page chrome: an auto-height title row, a star-sized content row with a
 * ContentPresenter, and an auto-height footer row. TitleView and FooterView only record the wanted
 * views. UpdateLayoutCore, called after a yield on each change and on every arrange, brings the
 * grid's children in line with them and tracks what is actually added in the shown fields.
 * Overlays are added over the title and content rows.
 */
namespace Velteto.Maui.Controls;

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

[EditorBrowsable(EditorBrowsableState.Never)]
public class PageGrid : Grid
{
    private IView? titleView;
    private IView? footerView;

    /// <summary>
    /// The views actually added as children; they lag behind titleView and footerView until
    /// UpdateLayoutCore runs.
    /// </summary>
    private IView? shownTitleView;
    private IView? shownFooterView;

    public PageGrid() : this(null)
    {
    }

    protected PageGrid(ColumnDefinitionCollection? columnDefinitions)
    {
        // Subclasses can supply columns; the title and footer then span all of them.
        if (columnDefinitions != null) ColumnDefinitions = columnDefinitions;

        RowDefinitions = new RowDefinitionCollection
        {
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Star),
            new RowDefinition(GridLength.Auto)
        };

        var contentPresenter = new ContentPresenter();
        // Row 1 is the star row, so the template content fills the space between title and footer.
        SetRow((IView)contentPresenter, 1);
        Add(contentPresenter);
    }

    public IView? TitleView
    {
        get => titleView;
        set
        {
            if (titleView == value) return;

            titleView = value;
            UpdateLayout();
        }
    }

    public IView? FooterView
    {
        get => footerView;
        set
        {
            if (footerView == value) return;

            footerView = value;
            UpdateLayout();
        }
    }

    public virtual void AddOverlay(IView overlay)
    {
        // Spanning rows 0 and 1 puts the overlay over the title and content but not over the
        // footer.
        SetRowSpan(overlay, 2);
        Add(overlay);
    }

    public virtual void RemoveOverlay(IView overlay) => Remove(overlay);

    protected override Size ArrangeOverride(Rect bounds)
    {
        // Runs on every arrange; UpdateLayoutCore changes nothing when the shown views already
        // match the wanted ones.
        UpdateLayout();
        return base.ArrangeOverride(bounds);
    }

    /// <summary>
    /// Only adds or removes. Swapping one non-null view for another removes the first one, then
    /// adds the new one.
    /// </summary>
    protected virtual void UpdateLayoutCore()
    {
        if (TitleView != shownTitleView && shownTitleView != null)
        {
            Remove(shownTitleView);
            shownTitleView = null;
        }

        if (TitleView != null && shownTitleView == null)
        {
            // Math.Max keeps the span at 1 when no columns are defined and Count is 0; the title
            // stays in the default row 0.
            SetColumnSpan(TitleView, Math.Max(1, ColumnDefinitions.Count));
            Add(TitleView);
            shownTitleView = TitleView;
        }

        if (FooterView != shownFooterView && shownFooterView != null)
        {
            Remove(shownFooterView);
            shownFooterView = null;
        }

        if (FooterView != null && shownFooterView == null)
        {
            SetColumnSpan(FooterView, Math.Max(1, ColumnDefinitions.Count));
            SetRow(FooterView, 2);
            Add(FooterView);
            shownFooterView = FooterView;
        }
    }

    protected async void UpdateLayout()
    {
        // Yielding once runs UpdateLayoutCore later, outside the setter or arrange call that asked
        // for it; being async void, it is not awaited by them.
        await Task.Yield();
        UpdateLayoutCore();
    }
}
