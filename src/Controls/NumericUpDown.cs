/*
 * An integer spinner control whose Min, Max and Value dependency properties bind two-way by
 * default, with a default range of 0 to 100 and Value at 0. Value is clamped into Min..Max by its
 * coerce callback, and each change raises the bubbling ValueChanged routed event with the old and
 * new values. Static Increase and Decrease routed commands, bound once for the whole class and
 * also to the Up and Down keys, step Value by one through the range-checked CLR setter.
 */
namespace PelveDor.NextStation.Controls;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public class NumericUpDown : Control
{
    public static readonly DependencyProperty MinProperty =
                           DependencyProperty.Register(
                                   nameof(Min),
                                   typeof(int),
                                   typeof(NumericUpDown),
                                   new FrameworkPropertyMetadata(MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty MaxProperty =
                           DependencyProperty.Register(
                                   nameof(Max),
                                   typeof(int),
                                   typeof(NumericUpDown),
                                   new FrameworkPropertyMetadata(MaxValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty ValueProperty =
                           DependencyProperty.Register(
                                   nameof(Value),
                                   typeof(int),
                                   typeof(NumericUpDown),
                                   new FrameworkPropertyMetadata(MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

    /// <summary>
    /// Bubbling, so ancestor elements can handle ValueChanged from any NumericUpDown inside them.
    /// </summary>
    public static readonly RoutedEvent ValueChangedEvent =
                           EventManager.RegisterRoutedEvent(
                                   "ValueChanged",
                                   RoutingStrategy.Bubble,
                                   typeof(RoutedPropertyChangedEventHandler<int>),
                                   typeof(NumericUpDown));

    private const int MinValue = 0;

    private const int MaxValue = 100;

    /// <summary>
    /// Static fields shared by every instance, created once with their class bindings.
    /// </summary>
    private static RoutedCommand _increaseCommand;

    private static RoutedCommand _decreaseCommand;

    static NumericUpDown()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        // Class bindings apply to every instance, so the commands are registered once.
        InitializeCommands();
    }

    /// <summary>
    /// Computed on each read and not backed by a dependency property, so bindings to IsMax or IsMin
    /// get no notification when Value changes.
    /// </summary>
    public bool IsMax
    {
        get { return this.Value == Max; }
    }

    public bool IsMin
    {
        get { return this.Value == Min; }
    }

    public int Min
    {
        get { return (int)GetValue(MinProperty); }
        set
        {
            this.SetValue(MinProperty, value);

            // Max is raised before Value so that coercion of the new Value sees the raised Max;
            // with Max 100 and Value 5, setting Min to 120 gives Max 120 and Value 120. These
            // follow-ups run only through this CLR setter, not when MinProperty is set directly.
            if (value > this.Max) SetValue(MaxProperty, value);
            if (value > this.Value) SetValue(ValueProperty, value);
        }
    }

    public int Max
    {
        get { return (int)GetValue(MaxProperty); }
        set
        {
            this.SetValue(MaxProperty, value);

            // Mirror of the Min setter: with Min 0 and Value 50, setting Max to -10 lowers Min and
            // Value to -10.
            if (value < this.Min) SetValue(MinProperty, value);
            if (value < this.Value) SetValue(ValueProperty, value);
        }
    }

    public int Value
    {
        get { return (int)GetValue(ValueProperty); }
        set
        {
            // Out-of-range assignments are dropped rather than clamped, so at Max an increase
            // leaves Value unchanged; values that arrive through SetValue or a binding are clamped
            // by CoerceValue instead.
            if (this.Max >= value && this.Min <= value)
            {
                this.SetValue(ValueProperty, value);
            }
        }
    }

    private static object CoerceValue(DependencyObject element, object value)
    {
        int newValue = (int)value;
        var numericUpDown = element as NumericUpDown;

        // Clamps into Min..Max: with 0..100, 150 becomes 100 and -5 becomes 0.
        return Math.Max(numericUpDown.Min, Math.Min(numericUpDown.Max, newValue));
    }

    private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        var numericUpDown = (NumericUpDown)obj;
        var oldValue = (int)args.OldValue;
        var newValue = (int)args.NewValue;
        // Coercion has already run, so NewValue is the clamped value.
        var changedPropertyValue = new RoutedPropertyChangedEventArgs<int>(oldValue, newValue, ValueChangedEvent);

        numericUpDown.OnValueChanged(changedPropertyValue);
    }

    public event RoutedPropertyChangedEventHandler<int> ValueChanged
    {
        add { AddHandler(ValueChangedEvent, value); }
        remove { RemoveHandler(ValueChangedEvent, value); }
    }

    /// <summary>
    /// Overrides should call the base method so that ValueChanged is still raised.
    /// </summary>
    protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<int> args)
    {
        RaiseEvent(args);
    }

    public static RoutedCommand IncreaseCommand
    {
        get { return _increaseCommand; }
    }

    public static RoutedCommand DecreaseCommand
    {
        get { return _decreaseCommand; }
    }

    /// <summary>
    /// Class-level bindings attach to every NumericUpDown, so the commands and the Up and Down key
    /// gestures work on each instance without per-instance setup.
    /// </summary>
    private static void InitializeCommands()
    {
        _increaseCommand = new RoutedCommand("IncreaseCommand", typeof(NumericUpDown));
        CommandManager.RegisterClassCommandBinding(typeof(NumericUpDown), new CommandBinding(_increaseCommand, OnIncreaseCommand));
        CommandManager.RegisterClassInputBinding(typeof(NumericUpDown), new InputBinding(_increaseCommand, new KeyGesture(Key.Up)));

        _decreaseCommand = new RoutedCommand("DecreaseCommand", typeof(NumericUpDown));
        CommandManager.RegisterClassCommandBinding(typeof(NumericUpDown), new CommandBinding(_decreaseCommand, OnDecreaseCommand));
        CommandManager.RegisterClassInputBinding(typeof(NumericUpDown), new InputBinding(_decreaseCommand, new KeyGesture(Key.Down)));
    }

    private static void OnIncreaseCommand(object sender, ExecutedRoutedEventArgs e)
    {
        // sender is the NumericUpDown whose class binding handled the command; the type check
        // skips anything else.
        var control = sender as NumericUpDown;
        if (control != null) control.OnIncrease();
    }

    private static void OnDecreaseCommand(object sender, ExecutedRoutedEventArgs e)
    {
        var control = sender as NumericUpDown;
        if (control != null) control.OnDecrease();
    }

    protected virtual void OnIncrease()
    {
        this.Value += 1;
    }

    protected virtual void OnDecrease()
    {
        this.Value -= 1;
    }
}
