/*
 * A drop-down of consecutive integers whose selection is exposed both as a zero-based Index and as
 * the Value it stands for, kept in step by property-changed callbacks. Changing Min or Max
 * rebuilds the Values list. Changing Index recomputes Value as Min + Index, and changing Value
 * recomputes Index as Value - Min. A shared changed flag stops each update from bouncing back
 * through the other callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Interaction logic for NumericalDropDown.xaml
    /// </summary>
    public partial class NumericalDropDown : UserControl
    {
        #region Constructor
        public NumericalDropDown()
        {
            this.InitializeComponent();
            // Builds the first list from the default Min 0 and Max 10, since the min/max callback
            // only fires when a value changes.
            this.UpdateValues();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Reentrancy guard. It is set while Index or Value is being written, so the callback that
        /// this write triggers returns at once.
        /// </summary>
        private bool changed = false;
        private void UpdateIndex()
        {
            if (this.changed)
                return;
            this.changed = true;
            // Example: Min 5 and Value 8 give Index 3.
            this.Index = this.Value - this.Min;
            this.changed = false;
        }
        private void UpdateValue()
        {
            if (this.changed)
                return;
            this.changed = true;
            // Example: Min 5 and Index 3 give Value 8. The ValueChangedCallback this raises finds
            // the guard set, so UpdateIndex does not write Index again.
            this.Value = this.Min + this.Index;
            this.changed = false;
        }
        private void UpdateValues()
        {
            // The count is the distance between the bounds, so Max itself is not listed: Min 0 and
            // Max 10 give 0 through 9. Min 10 and Max 0 give 10 through 19 because the absolute
            // value is taken, and equal bounds give an empty list.
            this.Values = Enumerable.Range(this.Min, Math.Abs(this.Max - this.Min)).ToArray();
        }
        #endregion
        #region Static Dependency Property Callback
        public static void IndexChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not NumericalDropDown control)
                return;
            control.UpdateValue();
        }
        public static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not NumericalDropDown control)
                return;
            control.UpdateIndex();
        }
        public static void MinMaxChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not NumericalDropDown control)
                return;
            control.UpdateValues();
        }
        #endregion

        #region Static Properties
        /// <summary>
        /// Index and Value bind two-way by default, so a bound source receives the recomputed
        /// counterpart.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(NumericalDropDown), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IndexChangedCallback));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(NumericalDropDown), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChangedCallback));
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(int), typeof(NumericalDropDown), new FrameworkPropertyMetadata(0, MinMaxChangedCallback));
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(int), typeof(NumericalDropDown), new FrameworkPropertyMetadata(10, MinMaxChangedCallback));
        /// <summary>
        /// Registered read-only, so Values can only be set through this key; other code reads it
        /// through the Values property.
        /// </summary>
        internal static readonly DependencyPropertyKey ValuesPropertyKey = DependencyProperty.RegisterReadOnly("Values", typeof(IEnumerable<int>), typeof(NumericalDropDown), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        #endregion

        #region Public Properties
        public int Index 
        {
            get => (int)GetValue(IndexProperty);
            set => SetValue(IndexProperty, value);
        }
        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public int Min
        {
            get => (int)GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }
        public int Max
        {
            get => (int)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }
        public IEnumerable<int> Values
        {
            get => (IEnumerable<int>)GetValue(ValuesPropertyKey.DependencyProperty);
            private set => SetValue(ValuesPropertyKey, value);
        }
        #endregion
    }
}
