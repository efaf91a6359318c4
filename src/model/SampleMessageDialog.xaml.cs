using System.Windows.Controls;

namespace LiveVideoDownload.model
{
    /// <summary>
    /// Interaction logic for SampleMessageDialog.xaml
    /// </summary>
    public partial class SampleMessageDialog : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the dialog has no code-behind logic.
        /// </summary>
        public SampleMessageDialog()
        {
            InitializeComponent();
        }
    }
}
