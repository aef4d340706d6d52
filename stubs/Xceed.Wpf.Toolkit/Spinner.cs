// Stand-in for the Xceed WPF toolkit's spinner controls (the toolkit is not served by the registry):
// ButtonSpinner shows its content beside an up and a down button and raises Spin for each click;
// IntegerUpDown is a ButtonSpinner around a text box that holds a whole number.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Xceed.Wpf.Toolkit
{
    public enum SpinDirection { Increase, Decrease }

    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinEventArgs(RoutedEvent routedEvent, SpinDirection direction) : base(routedEvent)
        {
            Direction = direction;
        }

        public SpinDirection Direction { get; }
    }

    [TemplatePart(Name = "PART_IncreaseButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DecreaseButton", Type = typeof(ButtonBase))]
    public class ButtonSpinner : ContentControl
    {
        public static readonly RoutedEvent SpinEvent = EventManager.RegisterRoutedEvent(
            "Spin", RoutingStrategy.Bubble, typeof(EventHandler<SpinEventArgs>), typeof(ButtonSpinner));

        static ButtonSpinner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonSpinner), new FrameworkPropertyMetadata(typeof(ButtonSpinner)));
        }

        public event EventHandler<SpinEventArgs> Spin
        {
            add { AddHandler(SpinEvent, value); }
            remove { RemoveHandler(SpinEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_IncreaseButton") is ButtonBase up)
                up.Click += (s, e) => OnSpin(SpinDirection.Increase);
            if (GetTemplateChild("PART_DecreaseButton") is ButtonBase down)
                down.Click += (s, e) => OnSpin(SpinDirection.Decrease);
        }

        protected virtual void OnSpin(SpinDirection direction)
        {
            RaiseEvent(new SpinEventArgs(SpinEvent, direction));
        }
    }

    /// <summary>
    /// In this stub IntegerUpDown derives from ButtonSpinner, unlike the toolkit's IntegerUpDown,
    /// which comes from its up-down base class. The stub also has no Maximum or Increment: each
    /// spin moves by exactly 1 and is clamped only to Minimum and int.MaxValue.
    /// </summary>
    public class IntegerUpDown : ButtonSpinner
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MinValue));

        /// <summary>
        /// The text box is created in code here, while the toolkit's up-down controls take it from
        /// a PART_TextBox template part.
        /// </summary>
        private readonly TextBox textBox = new TextBox { BorderThickness = new Thickness(0) };

        public IntegerUpDown()
        {
            Content = textBox;
            // Value follows the text as it is typed (empty text is no value); on lost focus the
            // text shows Value again.
            textBox.TextChanged += (s, e) => ReadText();
            textBox.LostFocus += (s, e) => textBox.Text = Value == null ? "" : Value.ToString();
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntegerUpDown self = (IntegerUpDown)d;
            self.textBox.Text = e.NewValue == null ? "" : e.NewValue.ToString();
        }

        private void ReadText()
        {
            int value;
            if (string.IsNullOrWhiteSpace(textBox.Text))
                Value = null;
            else if (int.TryParse(textBox.Text, out value))
                Value = Math.Max(Minimum, value);
        }

        protected override void OnSpin(SpinDirection direction)
        {
            long next = (long)(Value ?? 0) + (direction == SpinDirection.Increase ? 1 : -1);
            Value = (int)Math.Max(Minimum, Math.Min(int.MaxValue, next));
            base.OnSpin(direction);
        }
    }
}
