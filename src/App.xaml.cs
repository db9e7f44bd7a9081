using System.Windows;

namespace OfficeDocs
{
    public partial class App : Application
    {
    }
}
