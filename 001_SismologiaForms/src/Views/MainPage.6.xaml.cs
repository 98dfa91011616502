using System;
using System.Globalization;
using Sharpnado.TaskLoaderView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// All bindings resolve against a BindingContext exposing RefrescarCommand with a Notifier,
        /// Items, TemblorSeleccionado and MostrarTemblor.
        /// </summary>
        private void InitializeComponent()
        {
            var loader = new TaskLoaderView();
            loader.SetBinding(TaskLoaderView.TaskLoaderNotifierProperty, "RefrescarCommand.Notifier");

            var errorLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            errorLabel.SetBinding(Label.TextProperty, new Binding("RefrescarCommand.Notifier.Error", converter: new ExceptionToMessageConverter()));

            var errorNotificationLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            errorNotificationLabel.SetBinding(Label.TextProperty, new Binding("RefrescarCommand.Notifier.Error", converter: new ExceptionToMessageConverter()));

            var errorRetryButton = new Button { Text = "Reintentar" };
            errorRetryButton.SetBinding(Button.CommandProperty, "RefrescarCommand");

            var emptyRetryButton = new Button { Text = "Reintentar" };
            emptyRetryButton.SetBinding(Button.CommandProperty, "RefrescarCommand");

            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "RefrescarCommand.Notifier.ShowRefresher");

            var temblores = new CollectionView { SelectionMode = SelectionMode.Single };
            temblores.SetBinding(ItemsView.ItemsSourceProperty, "Items");
            temblores.SetBinding(SelectableItemsView.SelectedItemProperty, "TemblorSeleccionado");
            temblores.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, "MostrarTemblor");
            temblores.SetBinding(SelectableItemsView.SelectionChangedCommandParameterProperty, "TemblorSeleccionado");

            refreshView.Content = temblores;
            refreshView.SetBinding(RefreshView.CommandProperty, "RefrescarCommand");

            loader.ErrorView = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { errorLabel, errorRetryButton }
            };
            loader.ErrorNotificationView = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                Children = { errorNotificationLabel }
            };
            loader.EmptyView = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { emptyRetryButton }
            };
            loader.Content = refreshView;

            Content = loader;
        }

        private sealed class ExceptionToMessageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Anything that is not an Exception, including null when there is no error, gives
                // null, so the label shows no text.
                return (value as Exception)?.Message;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }
        }
    }
}
