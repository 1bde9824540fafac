using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

/// <summary>
/// Plot options for an acceleration sensor; two instances are equal only when all five values
/// match.
/// </summary>
public class AccPlotSensorConfig : ICloneable<AccPlotSensorConfig>, IEquatable<AccPlotSensorConfig>
{
    /// <summary>
    /// The default values used for new instances.
    /// </summary>
    public static readonly AccPlotSensorConfig Default = new();

    /// <summary>
    /// Whether HP shall be added and plotted.
    /// </summary>
    public bool AddHP { get; set; } = false;
    /// <summary>
    /// Whether LP shall be added and plotted.
    /// </summary>
    public bool AddLP { get; set; } = false;
    /// <summary>
    /// Whether MS shall be added and plotted.
    /// </summary>
    public bool AddFVM { get; set; } = false;
    /// <summary>
    /// HP frequency cut off value.
    /// </summary>
    public double HPFreq { get; set; } = 5;
    /// <summary>
    /// LP frequency cut off value.
    /// </summary>
    public double LPFreq { get; set; } = 10;

    public AccPlotSensorConfig Clone()
    {
        // All members are value types, so the copy shares no state with this instance.
        return new AccPlotSensorConfig
        {
            AddFVM = this.AddFVM,
            AddHP = this.AddHP,
            HPFreq = this.HPFreq,
            AddLP = this.AddLP,
            LPFreq = this.LPFreq,
        };
    }

    public bool Equals(AccPlotSensorConfig? other)
    {
        if (other == null) return false;

        // Cutoff frequencies compare with exact double equality, so 5 and 5.0000001 count as
        // different.
        return this.AddFVM == other.AddFVM &&
               this.AddHP == other.AddHP &&
               this.HPFreq == other.HPFreq &&
               this.AddLP == other.AddLP &&
               this.LPFreq == other.LPFreq;
    }

    public override bool Equals(object? obj)
    {
        // Any argument that is null or not this type compares unequal instead of throwing.
        return this.Equals(obj as AccPlotSensorConfig);
    }

    public override int GetHashCode()
    {
        // Uses three of the five compared values, so instances equal under Equals still hash
        // alike.
        return HashCode.Combine(this.AddFVM, this.AddHP, this.HPFreq);
    }
}

/// <summary>
/// Interaction logic for <see cref="AccPlotSensorConfigView"/>.
/// </summary>
public partial class AccPlotSensorConfigView : UserControl
{
    /// <summary>
    /// Whether the view should provide all options or only the primary one.
    /// </summary>
    public bool IsAdvanced
    {
        get { return (bool)GetValue(IsAdvancedProperty); }
        set { SetValue(IsAdvancedProperty, value); }
    }

    // Using a DependencyProperty as the backing store for IsAdvanced
    public static readonly DependencyProperty IsAdvancedProperty =
        DependencyProperty.Register("IsAdvanced", typeof(bool), typeof(AccPlotSensorConfigView), new PropertyMetadata(false));

    /// <summary>
    /// Default constructor.
    /// </summary>
    public AccPlotSensorConfigView()
    {
        InitializeComponent();
    }
}
