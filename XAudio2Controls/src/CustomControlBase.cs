/*
 * Gives templated controls a shared way to reach the template element named LayoutRoot, through
 * which subclasses look up their named parts, and an empty hook that subclasses override to wire
 * those parts.
 */
using ScheduledXAudio2;
using SynergyControls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace XAudio2Controls
{
    public class CustomControlBase : Control
    {
        protected enum PatchSource { FromFilePath, FromStream, FromOscillator }

        public FrameworkElement ResourceRoot
        {
            get
            {
                return GetTemplateChild("LayoutRoot") as FrameworkElement;
            }
        }

        internal virtual void GetTemplateChildren()
        {
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }
    }
}
