using System.Windows;

namespace Spotlight
{
    /// <summary>
    /// The base of the program's windows
    /// </summary>
    public class DPIAwareWindow : Window
    {
    }
}
