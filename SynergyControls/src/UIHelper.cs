using System.Windows;
using System.Windows.Media;

namespace SynergyControls
{
    public static class UIHelper
    {
        /// <summary>
        /// The nearest visual ancestor of <paramref name="child"/> of type <typeparamref name="T"/>,
        /// never <paramref name="child"/> itself; null if there is none.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
