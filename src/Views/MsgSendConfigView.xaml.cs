/*
 * Keeps the grid's header checkbox and the per-row use-original-value checkboxes in step through
 * the MsgDataBindingEditorViewModel in DataContext. Each handler does nothing when DataContext is
 * another type.
 */
using SelviRa.Core.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.AFDXControllerComponents.Views
{
    /// <summary>
    /// MsgSendConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class MsgSendConfigView : UserControl
    {
        public MsgSendConfigView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fires only when the header becomes checked, and then sets every row to use its original
        /// value.
        /// </summary>
        private void CheckBoxHead_Checked(object sender, RoutedEventArgs e)
        {
            var model = DataContext as MsgDataBindingEditorViewModel;
            if (model!=null)
            {
                foreach (var i in model.SignalInMsgBindingViewModels)
                {
                    i.SignalBindingInfoViewModel.IsUseOriginalValue = true;
                }
            }
        }

        /// <summary>
        /// Any unchecked row clears the header flag, and the loop stops at the first false row.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var model = DataContext as MsgDataBindingEditorViewModel;
            if (model!=null)
            {
                foreach (var i in model.SignalInMsgBindingViewModels)
                {
                    if (i.SignalBindingInfoViewModel.IsUseOriginalValue ==false)
                    {
                        model.IsAllUseOriginalValue = false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// This is handled on Click rather than Unchecked because Click comes only from the user.
        /// When a row click clears the header flag through its binding, the rows are therefore not
        /// all wiped.
        /// </summary>
        private void CheckBoxHead_Click(object sender, RoutedEventArgs e)
        {
            var model = DataContext as MsgDataBindingEditorViewModel;
            if (model!=null)
            {
                if(model.IsAllUseOriginalValue==false)
                {
                    foreach (var i in model.SignalInMsgBindingViewModels)
                    {
                        i.SignalBindingInfoViewModel.IsUseOriginalValue =false;
                    }
                }
            }
        }
    }
}
