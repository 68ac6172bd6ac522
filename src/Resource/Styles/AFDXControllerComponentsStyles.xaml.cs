/*
 * Forwards the controller settings' tree selection and link id edits, which XAML can't bind to a view
 * model, to the controller in DataContext and to its selected port.
 */
using SelviRa.AFDXControllerComponents.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.AFDXControllerComponents.Resource.Styles
{
    public partial class AFDXControllerComponentsStyles : ResourceDictionary
    {
        public AFDXControllerComponentsStyles()
        {
            InitializeComponent();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((MsgWFDXController)((FrameworkElement)sender).DataContext).TreeView_SelectedItemChanged(sender, e);
        }

        private void VlId_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((MsgWFDXController)((FrameworkElement)sender).DataContext).SelectPort?.VlIdTextChanged(sender, e);
        }
    }
}
