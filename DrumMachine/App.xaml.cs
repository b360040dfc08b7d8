using System.Windows;

namespace DrumMachine
{
    public partial class App : Application
    {
    }
}
