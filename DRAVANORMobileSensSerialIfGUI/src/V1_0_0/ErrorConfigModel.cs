using System;
using System.Collections.Generic;
using System.Linq;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DravanorGUI=DRAVANOR.GUI;
using DravanorMSIf1_0_0=DRAVANOR.MobileSens.SerialIf.V1_0_0;


namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

/// <summary>
/// Wraps the <see cref="DravanorMSIf1_0_0.AccHighConfig"/> model.
/// Also offer implementation of lists of all possible values.
/// </summary>
public class AccHighConfigViewModel : DravanorGUI.ViewModelBase
{
    #region Public Fields

    /// <summary>
    /// The Model.
    /// </summary>
    public readonly DravanorMSIf1_0_0.AccHighConfig Model;
    #endregion Public Fields


    #region Private Fields

    string dataRate;
    string freqHighPass;
    string freqLowPass;
    #endregion Private Fields


    #region Private ReadOnly Fields

    /// <summary>
    /// This array and dataRateNames both come from Enum.GetValues in the same order, so an index in
    /// one always names the same member in the other. Every lookup below relies on this, so the two
    /// must never be sorted or filtered separately.
    /// </summary>
    private readonly DravanorMSIf1_0_0.AccHighConfig.eDataRate[] dataRateValues = Enum.GetValues<DravanorMSIf1_0_0.AccHighConfig.eDataRate>();

    /// <summary>
    /// The display text comes from AccHighDataRateToString. Two members that map to the same text
    /// would make the DataRate setter always resolve to the first of them.
    /// </summary>
    private readonly string[] dataRateNames = Enum.GetValues<DravanorMSIf1_0_0.AccHighConfig.eDataRate>()
    .Select((val) => val.AccHighDataRateToString()).ToArray();

    private readonly DravanorMSIf1_0_0.AccHighConfig.eHighPassFilterCorner[] freqHighPassValues = Enum.GetValues<DravanorMSIf1_0_0.AccHighConfig.eHighPassFilterCorner>();

    private readonly string[] freqHighPassNames = Enum.GetValues<DravanorMSIf1_0_0.AccHighConfig.eHighPassFilterCorner>()
    .Select((val) => val.AccHighFreqHighPassToString()).ToArray();

    private readonly DravanorMSIf1_0_0.AccHighConfig.eLowPassBandwidth[] freqLowPassValues = Enum.GetValues<DravanorMSIf1_0_0.AccHighConfig.eLowPassBandwidth>();

    private readonly string[] freqLowPassNames = Enum.GetValues<DravanorMSIf1_0_0.AccHighConfig.eLowPassBandwidth>()
    .Select((val) => val.AccHighFreqLowPassToString()).ToArray();
    #endregion Private ReadOnly Fields

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="AccHighConfigViewModel"/> class.
    /// </summary>
    /// <param name="model">Model to wrap.</param>
    public AccHighConfigViewModel(DravanorMSIf1_0_0.AccHighConfig model)
    {
        this.Model = model;
        int index;
        // A model value that is not a declared member of the enum, such as a raw number cast into
        // it, is not found and stops construction. The view model therefore never starts with a
        // selection that has no display name.
        index = Array.IndexOf(this.dataRateValues, this.Model.DataRate);
        if (index == -1)
        {
            throw new Exception("Invalid DataRate in Model");
        }
        // The cached name is set straight from the model here, since every setter rejects anything
        // not already in the names list.
        this.dataRate = this.dataRateNames[index];
        index = Array.IndexOf(this.freqLowPassValues, this.Model.FreqLowPass);
        if (index == -1)
        {
            throw new Exception("Invalid FreqLowPass in Model");
        }
        this.freqLowPass = this.freqLowPassNames[index];
        // The constructor checks data rate, then low pass, then high pass. The first invalid field
        // decides which message is thrown.
        index = Array.IndexOf(this.freqHighPassValues, this.Model.FreqHighPass);
        if (index == -1)
        {
            throw new Exception("Invalid FreqHighPass in Model");
        }
        this.freqHighPass = this.freqHighPassNames[index];

    }
    #endregion Constructor


    #region Public Properties

    /// <summary>
    /// Gets or sets the action threshold for high acceleration events.
    /// </summary>
    public string Threshold
    {
        // This is shown with one decimal, so 2.25 displays as "2.2" or "2.3" under the usual
        // rounding, while the model keeps the full value.
        get => this.Model.ActThreshold_Mpss.ToString("F1");
        set
        {
            // Text that does not parse is ignored and leaves the model unchanged. Parsing uses the
            // current culture, so the decimal separator follows the user's locale.
            if (!double.TryParse(value, out double val))
            {
                return;
            }
            this.SetProperty((v) => this.Model.ActThreshold_Mpss = v,
                             () => this.Model.ActThreshold_Mpss,
                             val);
        }
    }

    /// <summary>
    /// Gets or sets the action time threshold for high acceleration events.
    /// </summary>
    public string Time
    {
        // The model holds a whole ushort, so "F3" always shows three zero decimals, e.g. 25
        // displays as "25.000".
        get => this.Model.ActTime_Ms.ToString("F3");
        set
        {
            if (!double.TryParse(value, out double val))
            {
                return;
            }
            // The cast to ushort drops any fraction, so entering 12.7 stores 12.
            this.SetProperty((v) => this.Model.ActTime_Ms = (ushort)v,
                             () => (double)this.Model.ActTime_Ms,
                             val);
        }
    }

    /// <summary>
    /// Gets or sets whether low noise mode is enabled.
    /// </summary>
    public bool LowNoise
    {
        // Bits 0 to 3 of Flags hold low noise, high pass, low pass and filter settle, in that
        // order. The four properties below must keep these indexes apart.
        get => this.Model.Flags.GetBit(0);
        // The write lambda ignores its argument and uses the setter's value instead. For these
        // bool properties both are the same value.
        set => this.SetProperty((val) => this.Model.Flags.ModBit(0, value),
                                () => this.LowNoise,
                                value);
    }

    /// <summary>
    /// Gets or sets whether high pass filter is enabled.
    /// </summary>
    public bool HighPass
    {
        get => this.Model.Flags.GetBit(1);
        set => this.SetProperty((val) => this.Model.Flags.ModBit(1, value),
                                () => this.HighPass,
                                value);
    }

    /// <summary>
    /// Gets or sets whether low pass filter is enabled.
    /// </summary>
    public bool LowPass
    {
        get => this.Model.Flags.GetBit(2);
        set => this.SetProperty((val) => this.Model.Flags.ModBit(2, value),
                                () => this.LowPass,
                                value);
    }

    /// <summary>
    /// Gets or sets the filter settle flag.
    /// </summary>
    public bool FilterSettle
    {
        get => this.Model.Flags.GetBit(3);
        set => this.SetProperty((val) => this.Model.Flags.ModBit(3, value),
                                () => this.FilterSettle,
                                value);
    }

    /// <summary>
    /// Gives the names of possible data rates.
    /// </summary>
    public IEnumerable<string> DataRateValues => this.dataRateNames;

    /// <summary>
    /// Gets or sets the chosen data rate and updates the model accordingly.
    /// </summary>
    public string DataRate
    {
        get => this.dataRate;
        set
        {
            // An entry that is not one of the offered names, including null, is ignored and
            // neither the model nor the cached name changes.
            int index = Array.IndexOf(this.dataRateNames, value);
            if (index == -1)
            {
                return;
            }
            // The model is written before SetProperty, so it already holds the new enum value when
            // the cached name is updated.
            this.Model.DataRate = this.dataRateValues[index];
            this.SetProperty(ref this.dataRate, value);
        }
    }

    /// <summary>
    /// Gives the names of possible high pass filter corner frequencies .
    /// </summary>
    public IEnumerable<string> FreqHighPassValues => this.freqHighPassNames;

    /// <summary>
    /// Gets or sets the chosen high pass filter corner frequencies  and updates the model accordingly.
    /// </summary>
    public string FreqHighPass
    {
        get => this.freqHighPass;
        set
        {
            // As with DataRate, the position in the names list picks the matching enum value in
            // freqHighPassValues.
            int index = Array.IndexOf(this.freqHighPassNames, value);
            if (index == -1)
            {
                return;
            }
            this.Model.FreqHighPass = this.freqHighPassValues[index];
            this.SetProperty(ref this.freqHighPass, value);
        }
    }

    /// <summary>
    /// Gives the names of possible low pass filter corner frequencies.
    /// </summary>
    public IEnumerable<string> FreqLowPassValues => this.freqLowPassNames;

    /// <summary>
    /// Gets or sets the chosen low pass filter corner frequencies and updates the model accordingly.
    /// </summary>
    public string FreqLowPass
    {
        get => this.freqLowPass;
        set
        {
            // As with DataRate, the position in the names list picks the matching enum value in
            // freqLowPassValues.
            int index = Array.IndexOf(this.freqLowPassNames, value);
            if (index == -1)
            {
                return;
            }
            this.Model.FreqLowPass = this.freqLowPassValues[index];
            this.SetProperty(ref this.freqLowPass, value);
        }
    }
    #endregion Public Properties

}


/// <summary>
/// Wraps the <see cref="DravanorMSIf1_0_0.AccLowConfig"/> model.
/// Also offer implementation of lists of all possible values.
/// </summary>
public class AccLowConfigViewModel : DravanorGUI.ViewModelBase
{
    #region Public Fields

    /// <summary>
    /// The Model.
    /// </summary>
    public readonly DravanorMSIf1_0_0.AccLowConfig Model;

    #endregion Public Fields


    #region Private Fields

    string range;
    string dataRate;
    string numOfPoints;
    string filt1Bw;
    string oversamplingRate;
    #endregion Private Fields


    #region Private ReadOnly Fields

    /// <summary>
    /// Each values array here lines up index for index with its names array, since both come from
    /// the same Enum.GetValues call order. The constructor and every setter depend on that pairing.
    /// </summary>
    private readonly DravanorMSIf1_0_0.AccLowConfig.eRange[] rangeValues = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eRange>();

    private readonly string[] rangeNames = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eRange>()
    .Select((val) => val.AccLowDataRangeToString()).ToArray();

    private readonly DravanorMSIf1_0_0.AccLowConfig.eDataRate[] dataRateValues = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eDataRate>();

    private readonly string[] dataRateNames = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eDataRate>()
    .Select((val) => val.AccLowDataRateToString()).ToArray();

    private readonly DravanorMSIf1_0_0.AccLowConfig.eNumOfPoints[] numOfPointsValues = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eNumOfPoints>();

    private readonly string[] numOfPointsNames = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eNumOfPoints>()
        .Select((val) => val.AccLowNumOfPointsToString()).ToArray();

    private readonly DravanorMSIf1_0_0.AccLowConfig.eFilt1BW[] filt1BwValues = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eFilt1BW>();

    private readonly string[] filt1BwNames = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eFilt1BW>()
        .Select((val) => ConfigExtensions.AccLowFilt1BWToString(val)).ToArray();

    private readonly DravanorMSIf1_0_0.AccLowConfig.eOversamplingRate[] oversamplingRateValues = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eOversamplingRate>();

    private readonly string[] oversamplingRateNames = Enum.GetValues<DravanorMSIf1_0_0.AccLowConfig.eOversamplingRate>()
        .Select((val) => val.AccLowOversamplingRateToString()).ToArray();
    #endregion Private ReadOnly Fields

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="AccLowConfigViewModel"/> class.
    /// </summary>
    /// <param name="model">Model to wrap.</param>
    public AccLowConfigViewModel(DravanorMSIf1_0_0.AccLowConfig model)
    {
        this.Model = model;
        int index;
        // The checks run in the order range, data rate, number of points, Filt1BW, oversampling
        // rate. The first enum field the lists do not contain stops construction with its own
        // message.
        index = Array.IndexOf(this.rangeValues, this.Model.Range);
        if (index == -1)
        {
            throw new Exception("Invalid Range in Model");
        }
        this.range = this.rangeNames[index];

        index = Array.IndexOf(this.dataRateValues, this.Model.DataRate);
        if (index == -1)
        {
            throw new Exception("Invalid DataRate in Model");
        }
        this.dataRate = this.dataRateNames[index];

        index = Array.IndexOf(this.numOfPointsValues, this.Model.NumOfPoints);
        if (index == -1)
        {
            throw new Exception("Invalid NumOfPoints in Model");
        }
        this.numOfPoints = this.numOfPointsNames[index];

        index = Array.IndexOf(this.filt1BwValues, this.Model.Filt1BW);
        if (index == -1)
        {
            throw new Exception("Invalid Filt1_BW in Model");
        }
        this.filt1Bw = this.filt1BwNames[index];

        index = Array.IndexOf(this.oversamplingRateValues, this.Model.OversamplingRate);
        if (index == -1)
        {
            throw new Exception("Invalid OversamplingRate in Model");
        }
        this.oversamplingRate = this.oversamplingRateNames[index];
    }
    #endregion Constructor


    #region Public Properties

    /// <summary>
    /// Gives the names of possible measured ranges.
    /// </summary>
    public IEnumerable<string> RangeValues => this.rangeNames;

    /// <summary>
    /// Gets or sets the chosen measured range and updates the model accordingly.
    /// </summary>
    public string Range
    {
        get => this.range;
        set
        {
            // Only names from RangeValues are accepted; any other text, or null, is ignored.
            int index = Array.IndexOf(this.rangeNames, value);
            if (index == -1)
            {
                return;
            }
            this.Model.Range = this.rangeValues[index];
            this.SetProperty(ref this.range, value);
        }
    }

    /// <summary>
    /// Gives the names of possible data rates.
    /// </summary>
    public IEnumerable<string> DataRateValues => this.dataRateNames;

    /// <summary>
    /// Gets or sets the chosen data rate and updates the model accordingly.
    /// </summary>
    public string DataRate
    {
        get => this.dataRate;
        set
        {
            int index = Array.IndexOf(this.dataRateNames, value);
            if (index == -1)
            {
                return;
            }
            this.Model.DataRate = this.dataRateValues[index];
            this.SetProperty(ref this.dataRate, value);
        }
    }

    /// <summary>
    /// Gets or sets whether data rate should be fixed.
    /// </summary>
    public bool FixDataRate
    {
        // Unlike the enum-backed properties, this one keeps no cached copy and always reads the
        // model directly.
        get => this.Model.FixDataRate;
        set => this.SetProperty((val) => this.Model.FixDataRate = val,
                                () => this.Model.FixDataRate,
                                value);
    }

    /// <summary>
    /// Gives the names of possible number of points use for filters.
    /// </summary>
    public IEnumerable<string> NumOfPointsValues => this.numOfPointsNames;

    /// <summary>
    /// Gets or sets the chosen number of points for filters and updates the model accordingly.
    /// </summary>
    public string NumOfPoints
    {
        get => this.numOfPoints;
        set
        {
            int index = Array.IndexOf(this.numOfPointsNames, value);
            if (index == -1)
            {
                return;
            }
            this.Model.NumOfPoints = this.numOfPointsValues[index];
            this.SetProperty(ref this.numOfPoints, value);
        }
    }

    /// <summary>
    /// Gets or sets the threshold for acceleration measurements.
    /// </summary>
    public string Threshold
    {
        // This shows three decimals, while the high-acceleration threshold above shows one. A
        // value like 0.0125 therefore appears as "0.013", but the model keeps the unrounded value.
        get => this.Model.Threshold_Mpss.ToString("F3");
        set
        {
            // Text that does not parse under the current culture is ignored, so the model keeps
            // its previous threshold.
            if (!double.TryParse(value, out double val))
            {
                return;
            }
            this.SetProperty((v) => this.Model.Threshold_Mpss = v,
                             () => this.Model.Threshold_Mpss,
                             val);
        }
    }

    /// <summary>
    /// Gives the names of possible low pass filter settings.
    /// </summary>
    public IEnumerable<string> Filt1BWValues => this.filt1BwNames;

    /// <summary>
    /// Gets or sets the chosen low pass filter setting and updates the model accordingly.
    /// </summary>
    public string Filt1BW
    {
        get => this.filt1Bw;
        set
        {
            // Position in filt1BwNames selects the same position in filt1BwValues, which relies on
            // the pairing rule above.
            int index = Array.IndexOf(this.filt1BwNames, value);
            if (index == -1)
            {
                return;
            }
            this.Model.Filt1BW = this.filt1BwValues[index];
            this.SetProperty(ref this.filt1Bw, value);
        }
    }

    /// <summary>
    /// Gives the names of possible oversampling ratios.
    /// </summary>
    public IEnumerable<string> OversamplingRateValues => this.oversamplingRateNames;

    /// <summary>
    /// Gets or sets the chosen oversampling ratio and updates the model accordingly.
    /// </summary>
    public string OversamplingRate
    {
        get => this.oversamplingRate;
        set
        {
            // Unknown text leaves both the model and the cached name unchanged.
            int index = Array.IndexOf(this.oversamplingRateNames, value);
            if (index == -1)
            {
                return;
            }
            this.Model.OversamplingRate = this.oversamplingRateValues[index];
            this.SetProperty(ref this.oversamplingRate, value);
        }
    }
    #endregion Public Properties

}
