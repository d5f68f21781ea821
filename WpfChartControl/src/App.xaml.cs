using System.Windows;

namespace WpfChartControl
{
    public partial class App : Application
    {
    }
}
