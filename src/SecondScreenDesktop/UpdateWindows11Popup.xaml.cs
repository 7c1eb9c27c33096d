using System.Windows;

namespace SecondScreenDesktop
{
    /// <summary>
    /// Interaction logic for UpdateWindows11Popup.xaml
    /// </summary>
    public partial class UpdateWindows11Popup : Window
    {
        public UpdateWindows11Popup()
        {
            InitializeComponent();
        }
    }
}
