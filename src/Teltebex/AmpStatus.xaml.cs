/*
 * Code-behind for a window that stores the main window, loads its XAML layout, then runs Init.
 */
using System.Windows;

namespace Teltebex
{
    public partial class AmpStatus
    {

        public AmpStatus(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            InitializeComponent();
            Init();
        }

        private void Init()
        {
        }
    }
}
