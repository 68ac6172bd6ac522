/*
 * Code-behind for a MahApps Metro window whose content, including its ok button, is declared in
 * XAML.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.AFDXControllerComponents.Views
{
    /// <summary>
    /// WFDXLinkEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WFDXLinkEditWindow : MetroWindow
    {
        public WFDXLinkEditWindow()
        {
            InitializeComponent();
        }
    }

}
