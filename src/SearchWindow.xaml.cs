/*
 * Code-behind for a search window: it sets a localized title, makes a new view model the data
 * context, reruns that view model's search on each text change or refresh click, and opens a
 * double-clicked result through the application model.
 */
using MbusOpcServerInterface.ViewModels;
using Velnoza.Wpf.Localization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MbusOpcServerInterface
{
	/// <summary>
	/// Interaction logic for SearchWindow.xaml
	/// </summary>
	public partial class SearchWindow : Window
    {
        VmSearchWindow ViewModel;

        public SearchWindow()
        {
            InitializeComponent();
            Title = ResourceLanguageHandler.GetValue(1418);
            // The same instance is kept in a field so handlers can call it without casting
            // DataContext.
            DataContext = ViewModel = new VmSearchWindow();
        }

        private void ListFoundObjects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ApplicationModel.ShowObject(ListFoundObjects.SelectedItem);
        }

        private void TextSearchData_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text edit starts a new search, while Refresh repeats it with unchanged text.
            ViewModel.FindSearchData();
        }
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.FindSearchData();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
