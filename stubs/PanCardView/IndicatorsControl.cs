// Stand-in for PanCardView (not served here): IndicatorsControl shows one small dot (Frame) per
// card of the CardsView it sits in, styled as selected or unselected.
using Xamarin.Forms;

namespace PanCardView.Controls
{
    public class IndicatorsControl : ContentView
    {
        public static readonly BindableProperty SelectedIndicatorStyleProperty = BindableProperty.Create(
            nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null, propertyChanged: (b, o, n) => ((IndicatorsControl)b).Redraw());
        public static readonly BindableProperty UnselectedIndicatorStyleProperty = BindableProperty.Create(
            nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null, propertyChanged: (b, o, n) => ((IndicatorsControl)b).Redraw());

        private readonly StackLayout _dots = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 8 };
        private int _count, _selected;

        public IndicatorsControl()
        {
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.End;
            Content = _dots;
        }

        public Style SelectedIndicatorStyle { get => (Style)GetValue(SelectedIndicatorStyleProperty); set => SetValue(SelectedIndicatorStyleProperty, value); }
        public Style UnselectedIndicatorStyle { get => (Style)GetValue(UnselectedIndicatorStyleProperty); set => SetValue(UnselectedIndicatorStyleProperty, value); }

        /// <summary>Called by the CardsView with its card count and selected index.</summary>
        internal void Update(int count, int selected)
        {
            // The count and the selection come only from this call, which CardsView.Rebuild makes.
            // A control placed anywhere else draws no dots. In PanCardView, ItemsCount and
            // SelectedIndex are bindable properties of the control.
            _count = count;
            _selected = selected;
            Redraw();
        }

        private void Redraw()
        {
            _dots.Children.Clear();
            for (int i = 0; i < _count; i++)
            {
                var dot = new Frame { WidthRequest = 10, HeightRequest = 10, CornerRadius = 5, Padding = 0, HasShadow = false };
                var style = i == _selected ? SelectedIndicatorStyle : UnselectedIndicatorStyle;
                if (style != null)
                    dot.Style = style;
                _dots.Children.Add(dot);
            }
        }
    }
}
