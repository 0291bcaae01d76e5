using System.Windows;

namespace renraTix
{
    public partial class App
    {
    }
}
