using System.Windows;

namespace USBSecureAdmin
{
    /// <summary>
    /// Interaction logic for StartDlgBox.xaml
    /// </summary>
    public partial class StartDlgBox : Window
    {
       
        public StartDlgBox()
        {
            // Loads the XAML layout; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
