// Stand-in for Xceed.Wpf.Toolkit's numeric up-down base (an outside control library no registry serves):
// a nullable Value kept within Minimum/Maximum, stepped by Increment, raising ValueChanged. Its
// default look is a text box bound to Value beside up and down buttons; the Up and Down keys step
// too, and Enter takes what was typed.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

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
        /// <summary>What the text box shows, typed text included; setting it sets Value.</summary>
        public string Text
        {
            // Text is a plain property in this stub, not a dependency property as in the toolkit,
            // so it cannot be the target of a binding, style or trigger.
            get => textBox != null ? textBox.Text : Value?.ToString() ?? "";
            set
            {
                Value = Parse(value);
                if (textBox != null) textBox.Text = Value?.ToString() ?? "";
            }
        }

        TextBox textBox;

        /// <summary>
        /// The default template here is a plain TextBox and two RepeatButtons built in code; the
        /// toolkit's template uses a watermark text box and a ButtonSpinner named PART_Spinner, so
        /// styles or code that look for those parts find nothing here.
        /// </summary>
        static UpDownBase()
        {
            var box = new FrameworkElementFactory(typeof(TextBox), "PART_TextBox");
            box.SetBinding(TextBox.TextProperty, new Binding("Value") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            box.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            var buttons = new FrameworkElementFactory(typeof(UniformGrid));
            buttons.SetValue(UniformGrid.ColumnsProperty, 1);
            buttons.SetValue(DockPanel.DockProperty, Dock.Right);
            buttons.AppendChild(SpinButton("\u25B2", true));
            buttons.AppendChild(SpinButton("\u25BC", false));
            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(buttons);
            root.AppendChild(box);
            TemplateProperty.OverrideMetadata(typeof(UpDownBase<T>),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(UpDownBase<T>)) { VisualTree = root }));
        }

        static FrameworkElementFactory SpinButton(string glyph, bool up)
        {
            var button = new FrameworkElementFactory(typeof(RepeatButton));
            button.SetValue(ContentControl.ContentProperty, glyph);
            button.SetValue(Control.FontSizeProperty, 7.0);
            button.SetValue(Control.PaddingProperty, new Thickness(3, 0, 3, 0));
            button.SetValue(UIElement.FocusableProperty, false);
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => ((UpDownBase<T>)((FrameworkElement)s).TemplatedParent).Spin(up)));
            return button;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = GetTemplateChild("PART_TextBox") as TextBox;
        }

        /// <summary>
        /// Only the Up and Down keys and the two buttons step the value in this stub; the mouse
        /// wheel, which also steps the toolkit's up-down controls, is ignored.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Spin(e.Key == Key.Up);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
                TakeTypedText();
        }

        void TakeTypedText() => textBox?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

        /// <summary>Steps Value by Increment (an empty value counts as zero); Minimum and Maximum
        /// still bound it.</summary>
        void Spin(bool up)
        {
            if (!IsEnabled) return;
            TakeTypedText();
            Value = Step(Value ?? default(T), Increment ?? default(T), up);
        }

        protected abstract T Step(T value, T increment, bool up);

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
        protected override int Step(int value, int increment, bool up) => up ? value + increment : value - increment;
    }

    public partial class DecimalUpDown : UpDownBase<decimal>
    {
        public DecimalUpDown() { Increment = 1m; }
        protected override decimal? Parse(string text) => decimal.TryParse(text, out decimal v) ? v : (decimal?)null;
        protected override decimal Step(decimal value, decimal increment, bool up) => up ? value + increment : value - increment;
    }
}
