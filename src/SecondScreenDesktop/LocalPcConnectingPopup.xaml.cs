using System.Windows;

namespace SecondScreenDesktop
{
    /// <summary>
    /// Interaction logic for LocalPcConnectingPopup.xaml
    /// </summary>
    public partial class LocalPcConnectingPopup : Window
    {
        public LocalPcConnectingPopup()
        {
            InitializeComponent();
        }
    }
}
