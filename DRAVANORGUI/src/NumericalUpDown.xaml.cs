/*
 * An integer spinner whose Up and Down buttons change Value by one, optionally bounded by nullable
 * Min and Max. Any change to Value, Min or Max runs UpdateUpDown, which pulls Value back inside
 * the bounds and recomputes CanInc and CanDec. The click handlers check those flags, so Value
 * cannot step past a bound or past the int range.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Interaction logic for NumericalUpDown.xaml
    /// </summary>
    public partial class NumericalUpDown : UserControl
    {
        #region Constructor
        public NumericalUpDown()
        {
            this.InitializeComponent();
            // CanInc and CanDec are registered without a default and start false. This first pass
            // enables both for the default Value 0 with no bounds.
            this.UpdateUpDown();
        }
        #endregion
        #region Private Methods
        private void UpdateUpDown()
        {
            // "Down"
            this.CanDec = true;
            // min or boundary
            if (this.Value == int.MinValue)
                this.CanDec = false;
            // A null Min leaves only the int.MinValue check in force.
            if (this.Min.HasValue)
            {
                // underflow
                if (this.Value < this.Min.Value)
                {
                    // Writing Value here raises ValueChangedCallback again, which reruns this
                    // method on the clamped value. Example: Min 5 and Value 3 set Value to 5 and
                    // disable Down.
                    this.Value = this.Min.Value;
                    this.CanDec = false;
                }
                // min or boundary
                else if (this.Value == this.Min.Value)
                    this.CanDec = false;
            }
            // "Up"
            this.CanInc = true;
            // max or boundary
            if (this.Value == int.MaxValue)
                this.CanInc = false;
            if (this.Max.HasValue)
            {
                // overflow
                if (this.Value > this.Max.Value)
                {
                    // The same clamp from above: Max 10 and Value 12 set Value to 10 and disable
                    // Up.
                    this.Value = this.Max.Value;
                    this.CanInc = false;
                }
                // max or boundary
                else if (this.Value == this.Max.Value)
                    this.CanInc = false;
            }
        }
        #endregion

        #region Static Dependency Property Callback
        public static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not NumericalUpDown control)
                return;
            control.UpdateUpDown();
        }
        #endregion

        #region Static Properties
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(NumericalUpDown), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChangedCallback));
        /// <summary>
        /// Min and Max reuse ValueChangedCallback, so narrowing a bound immediately clamps the
        /// current Value.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(int?), typeof(NumericalUpDown), new FrameworkPropertyMetadata(null, ValueChangedCallback));
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(int?), typeof(NumericalUpDown), new FrameworkPropertyMetadata(null, ValueChangedCallback));
        public static readonly DependencyProperty CanIncProperty = DependencyProperty.Register("CanInc", typeof(bool), typeof(NumericalUpDown));
        public static readonly DependencyProperty CanDecProperty = DependencyProperty.Register("CanDec", typeof(bool), typeof(NumericalUpDown));
        #endregion

        #region Public Properties
        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public int? Min
        {
            get => (int?)GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }
        public int? Max
        {
            get => (int?)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }
        public bool CanInc
        {
            get => (bool)GetValue(CanIncProperty);
            set => SetValue(CanIncProperty, value);
        }
        public bool CanDec
        {
            get => (bool)GetValue(CanDecProperty);
            set => SetValue(CanDecProperty, value);
        }
        #endregion

        #region Internal Control Handler
        private void Up_Click(object sender, RoutedEventArgs e)
        {
            if (!this.CanInc)
                return;
            // Guarded by CanInc, which is false at int.MaxValue, so the increment cannot wrap to
            // int.MinValue.
            this.Value++;
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            if (!this.CanDec)
                return;
            // Guarded by CanDec, which is false at int.MinValue and at Min.
            this.Value--;
        }
        #endregion
    }
}
