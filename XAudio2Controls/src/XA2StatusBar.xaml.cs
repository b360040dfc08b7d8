using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace XAudio2Controls
{
    /// <summary>
    /// Interaction logic for XA2StatusBar.xaml
    /// </summary>
    public partial class XA2StatusBar : ResourceDictionary
    {
        /// <summary>
        /// The constructor is empty, so nothing calls InitializeComponent and the resources come
        /// only from what the XAML partial itself loads.
        /// </summary>
        public XA2StatusBar()
        {
        }
    }
}
