// Stand-in for Xceed.Wpf.Toolkit's numeric up-down base (an outside control library no registry serves):
// a nullable Value kept within Minimum/Maximum, stepped by Increment, raising ValueChanged.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public abstract partial class UpDownBase<T> : Control where T : struct, IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null, OnRangeChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null, OnRangeChanged));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null));
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        public T? Value { get => (T?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public T? Minimum { get => (T?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public T? Maximum { get => (T?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public T? Increment { get => (T?)GetValue(IncrementProperty); set => SetValue(IncrementProperty, value); }
        public string Text { get => Value?.ToString() ?? ""; set => Value = Parse(value); }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        protected abstract T? Parse(string text);

        static object CoerceValue(DependencyObject d, object baseValue)
        {
            var c = (UpDownBase<T>)d;
            if (!(baseValue is T v)) return baseValue;
            if (c.Minimum.HasValue && v.CompareTo(c.Minimum.Value) < 0) return c.Minimum.Value;
            if (c.Maximum.HasValue && v.CompareTo(c.Maximum.Value) > 0) return c.Maximum.Value;
            return v;
        }

        static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => d.CoerceValue(ValueProperty);

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (UpDownBase<T>)d;
            c.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }

    public partial class IntegerUpDown : UpDownBase<int>
    {
        public IntegerUpDown() { Increment = 1; }
        protected override int? Parse(string text) => int.TryParse(text, out int v) ? v : (int?)null;
    }

    public partial class DecimalUpDown : UpDownBase<decimal>
    {
        public DecimalUpDown() { Increment = 1m; }
        protected override decimal? Parse(string text) => decimal.TryParse(text, out decimal v) ? v : (decimal?)null;
    }
}
