/*
 * Builds the window's controls, then binds them to a new MainWindowViewModel.
 */
using System.Windows;

namespace renraTix
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new ViewModels.MainWindowViewModel();
        }
    }
}
