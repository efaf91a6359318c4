/*
 * Code-behind for the taskbar control; it only loads its XAML-defined layout.
 */
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace LiveVideoDownload.view
{
    /// <summary>
    /// taskbarusercontrol.xaml 的交互逻辑
    /// </summary>
    public partial class TaskBarUserControl : UserControl
    {
        public TaskBarUserControl()
        {
            InitializeComponent();
        }
    }
}
