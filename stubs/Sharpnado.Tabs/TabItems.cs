// Stand-in for Sharpnado.Tabs (not served here): the tab views. TabItem knows whether it is
// selected; TabTextItem shows a label; UnderlinedTabItem adds an underline; IconUnderlinedTabItem
// adds an icon placed as IconOptions says.
using Xamarin.Forms;
using FormsLabel = Xamarin.Forms.Label;

namespace Sharpnado.Tabs
{
    public enum IconOptions { TopIcon, LeftIcon, IconOnly, TextOnly }

    public class TabItem : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty = Prop<TabItem>(nameof(IsSelected), typeof(bool), false);

        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

        protected static BindableProperty Prop<T>(string name, System.Type type, object defaultValue) => BindableProperty.Create(
            name, type, typeof(T), defaultValue, propertyChanged: (b, o, n) => ((TabItem)b).UpdateLook());

        /// <summary>Redraws the tab after a property or the selection changed.</summary>
        protected virtual void UpdateLook() { }
    }

    public class TabTextItem : TabItem
    {
        public static readonly BindableProperty LabelProperty = Prop<TabTextItem>(nameof(Label), typeof(string), null);
        public static readonly BindableProperty LabelSizeProperty = Prop<TabTextItem>(nameof(LabelSize), typeof(double), 14d);
        public static readonly BindableProperty SelectedTabColorProperty = Prop<TabTextItem>(nameof(SelectedTabColor), typeof(Color), Color.Black);
        public static readonly BindableProperty UnselectedLabelColorProperty = Prop<TabTextItem>(nameof(UnselectedLabelColor), typeof(Color), Color.Gray);

        protected readonly FormsLabel InnerLabel = new FormsLabel { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public TabTextItem()
        {
            Content = InnerLabel;
            UpdateLook();
        }

        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public double LabelSize { get => (double)GetValue(LabelSizeProperty); set => SetValue(LabelSizeProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedLabelColor { get => (Color)GetValue(UnselectedLabelColorProperty); set => SetValue(UnselectedLabelColorProperty, value); }

        protected override void UpdateLook()
        {
            InnerLabel.Text = Label;
            InnerLabel.FontSize = LabelSize;
            InnerLabel.TextColor = IsSelected ? SelectedTabColor : UnselectedLabelColor;
        }
    }

    public class UnderlinedTabItem : TabTextItem
    {
        protected readonly BoxView Underline = new BoxView { HeightRequest = 2, VerticalOptions = LayoutOptions.End };
        protected readonly StackLayout Body = new StackLayout { Spacing = 0 };

        public UnderlinedTabItem()
        {
            Content = null;
            Body.Children.Add(InnerLabel);
            Content = new StackLayout { Spacing = 0, Children = { Body, Underline } };
            UpdateLook();
        }

        protected override void UpdateLook()
        {
            base.UpdateLook();
            if (Underline == null) return;
            Underline.Color = SelectedTabColor;
            Underline.IsVisible = IsSelected;
        }
    }

    public class IconUnderlinedTabItem : UnderlinedTabItem
    {
        public static readonly BindableProperty IconImageSourceProperty = Prop<IconUnderlinedTabItem>(nameof(IconImageSource), typeof(ImageSource), null);
        public static readonly BindableProperty IconSizeProperty = Prop<IconUnderlinedTabItem>(nameof(IconSize), typeof(double), 24d);
        public static readonly BindableProperty IconOptionsProperty = Prop<IconUnderlinedTabItem>(nameof(IconOptions), typeof(IconOptions), IconOptions.TopIcon);
        public static readonly BindableProperty IconTextSpacingProperty = Prop<IconUnderlinedTabItem>(nameof(IconTextSpacing), typeof(double), 4d);
        public static readonly BindableProperty LabelMarginProperty = Prop<IconUnderlinedTabItem>(nameof(LabelMargin), typeof(Thickness), default(Thickness));

        private readonly Image _icon = new Image { Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

        public IconUnderlinedTabItem()
        {
            Body.Children.Insert(0, _icon);
            UpdateLook();
        }

        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public double IconSize { get => (double)GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }
        public IconOptions IconOptions { get => (IconOptions)GetValue(IconOptionsProperty); set => SetValue(IconOptionsProperty, value); }
        public double IconTextSpacing { get => (double)GetValue(IconTextSpacingProperty); set => SetValue(IconTextSpacingProperty, value); }
        public Thickness LabelMargin { get => (Thickness)GetValue(LabelMarginProperty); set => SetValue(LabelMarginProperty, value); }

        protected override void UpdateLook()
        {
            base.UpdateLook();
            if (_icon == null) return;
            _icon.Source = IconImageSource;
            _icon.WidthRequest = _icon.HeightRequest = IconSize;
            _icon.IsVisible = IconOptions != IconOptions.TextOnly;
            InnerLabel.IsVisible = IconOptions != IconOptions.IconOnly;
            InnerLabel.Margin = LabelMargin;
            Body.Orientation = IconOptions == IconOptions.LeftIcon ? StackOrientation.Horizontal : StackOrientation.Vertical;
            Body.Spacing = IconTextSpacing;
        }
    }
}
