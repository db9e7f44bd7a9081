/*
 * Window built only from its XAML, loaded by InitializeComponent.
 */
using System.Windows;

namespace OfficeDocs
{
    public partial class PleaseWait : Window
    {
        public PleaseWait()
        {
            InitializeComponent();
        }
    }
}
