namespace Sismologia.Forms.Views
{
	public partial class DetalleTemblor : global::Xamarin.Forms.TabbedPage
	{
		private sealed partial class ComentarioTemplate
		{
			internal object LoadDataTemplate()
			{
				global::Xamarin.Forms.Grid __rootgrid = new global::Xamarin.Forms.Grid();
				global::Xamarin.Forms.Internals.NameScope __namescope = new global::Xamarin.Forms.Internals.NameScope();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope(__rootgrid, __namescope);
				__rootgrid.Margin = new global::Xamarin.Forms.Thickness(10D);
				__rootgrid.BackgroundColor = global::Xamarin.Forms.Color.White;
				__rootgrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition() { Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
				__rootgrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition());
				__rootgrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition() { Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*") });
				__rootgrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition() { Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
				__rootgrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition() { Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
				__rootgrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition());
				global::Xamarin.Forms.Image __Image1 = new global::Xamarin.Forms.Image();
				__Image1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
				__Image1.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
				__Image1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
				__Image1.Margin = new global::Xamarin.Forms.Thickness(10D, 10D, 0D, 0D);
				__Image1.HeightRequest = 60D;
				__Image1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				__Image1.SetBinding(global::Xamarin.Forms.Image.SourceProperty, new global::Xamarin.Forms.Binding("UserProfilePicture"));
				__Image1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				__rootgrid.Children.Add(__Image1);
				global::Xamarin.Forms.Label __Label1 = new global::Xamarin.Forms.Label();
				__Label1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
				__Label1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
				__Label1.Margin = new global::Xamarin.Forms.Thickness(8D, 5D, 10D, 0D);
				__Label1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				__Label1.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
				__Label1.Style = (global::Xamarin.Forms.Style)FindResource("SubTitle");
				__Label1.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("UserName"));
				__Label1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				__rootgrid.Children.Add(__Label1);
				global::Xamarin.Forms.StackLayout __StackLayout1 = new global::Xamarin.Forms.StackLayout();
				__StackLayout1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
				__StackLayout1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
				__StackLayout1.Margin = new global::Xamarin.Forms.Thickness(0D, 0D, 5D, 0D);
				__StackLayout1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
				__StackLayout1.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
				__StackLayout1.WidthRequest = 20D;
				global::Xamarin.Forms.Image __Image2 = new global::Xamarin.Forms.Image();
				__Image2.HeightRequest = 18D;
				__Image2.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("ComentarioLoSenti"));
				__Image2.Source = ((global::Xamarin.Forms.ImageSource)(new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("losenti.png")));
				__StackLayout1.Children.Add(__Image2);
				global::Xamarin.Forms.Image __Image3 = new global::Xamarin.Forms.Image();
				__Image3.HeightRequest = 18D;
				__Image3.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("ComentarioLoSenti", converter: (global::Xamarin.Forms.IValueConverter)FindResource("BooleanVisibilityConverter"), converterParameter: "reverse"));
				__Image3.Source = ((global::Xamarin.Forms.ImageSource)(new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("nolosenti.png")));
				__StackLayout1.Children.Add(__Image3);
				__rootgrid.Children.Add(__StackLayout1);
				global::Xamarin.Forms.Label __Label2 = new global::Xamarin.Forms.Label();
				__Label2.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
				__Label2.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
				__Label2.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
				__Label2.Margin = new global::Xamarin.Forms.Thickness(8D, 0D, 5D, 10D);
				__Label2.FontSize = ((double)(new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("12")));
				__Label2.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				__Label2.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
				__Label2.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("ComentarioTexto"));
				__rootgrid.Children.Add(__Label2);
				return __rootgrid;
			}

			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (object parent in parentValues)
					{
						if (parent is global::Xamarin.Forms.VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
						{
							return value;
						}
					}
				}
				if (global::Xamarin.Forms.Application.Current?.Resources != null && global::Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out object appValue))
				{
					return appValue;
				}
				return null;
			}
		}
	}
}
