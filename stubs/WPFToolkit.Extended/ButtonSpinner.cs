// Stand-in for Xceed.Wpf.Toolkit.ButtonSpinner (an outside control library no registry serves): a
// content control that raises Spin, up or down, from the Up/Down keys and the mouse wheel.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    public enum SpinDirection
    {
        Increase,
        Decrease,
    }

    public partial class SpinEventArgs : RoutedEventArgs
    {
        public SpinEventArgs(SpinDirection direction) { Direction = direction; }
        public SpinDirection Direction { get; private set; }
    }

    public partial class ButtonSpinner : ContentControl
    {
        public event EventHandler<SpinEventArgs> Spin;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                OnSpin(e.Key == Key.Up ? SpinDirection.Increase : SpinDirection.Decrease);
                e.Handled = true;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            OnSpin(e.Delta > 0 ? SpinDirection.Increase : SpinDirection.Decrease);
            e.Handled = true;
        }

        protected virtual void OnSpin(SpinDirection direction)
        {
            if (IsEnabled)
                Spin?.Invoke(this, new SpinEventArgs(direction));
        }
    }
}
