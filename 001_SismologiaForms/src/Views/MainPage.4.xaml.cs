using Xamarin.Forms;

using Sharpnado.Tabs;

using Sismologia.Forms.Controls;

namespace Sismologia.Forms.Views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Builds the template for each tab; the factory runs once per tab, so every tab gets its
        /// own item rather than sharing one instance.
        /// </summary>
        internal DataTemplate LoadTabItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tabItem = new IconUnderlinedTabItem
                {
                    IconSize = 35,
                    BackgroundColor = Color.White,
                    IconOptions = Sharpnado.Tabs.IconOptions.LeftIcon,
                    IconTextSpacing = -5,
                    UnselectedLabelColor = Color.Gray,
                    SelectedTabColor = Color.Black,
                    LabelMargin = new Thickness{Left= 0, Top = 0, Right= 0, Bottom= 5},
                };

                // Title and icon bind by name to the tab's binding context, which needs TabTitle
                // and TabIcon properties.
                tabItem.SetBinding(TabTextItem.LabelProperty, "TabTitle");
                tabItem.SetBinding(IconUnderlinedTabItem.IconImageSourceProperty, "TabIcon");

                return tabItem;
            });
        }
    }
}
