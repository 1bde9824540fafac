/*
 * Holds the editable factory data for one device, checks each text field's length as it is set,
 * and turns the edited values back into a DeviceDataFactory. Each string setter stores the value
 * and then runs its Verify method. That method writes a short message, or an empty one, into the
 * matching error property. The error setter keeps the message as a Maybe and also raises the
 * change for the matching Is...Valid flag, so bindings on both refresh together. The temperature
 * sensor switch is kept as a disable flag read from the device flags and packed back into flags by
 * ToDeviceData. Production date and version are fixed at construction.
 */
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{

    public class DeviceDataFactoryViewModel : DRAVANOR.GUI.ViewModelBase
    {
        /// <summary>
        /// Stored inverted, so true means the sensor is off; EnableTempSensor flips it for the view
        /// and DeviceFlags_Generate packs it back into flags.
        /// </summary>
        private bool _disableTempSensor;
        private string _serialNumber;
        private string _trackingNumber;
        private string _artNoProd;
        private string _artNoAss;
        private string _chargeNo;
        private DateOnly _productionDate;
        private readonly VersionExt _productionVersion;

        /// <summary>
        /// Nothing means no error; a message is kept only when it is non-empty, and each Is...Valid
        /// flag simply reads IsNothing on its field.
        /// </summary>
        private Maybe<IString> _SerialNumberError = Maybe.Nothing;
        private Maybe<IString> _TrackingNumberError = Maybe.Nothing;
        private Maybe<IString> _ArtNoProdError = Maybe.Nothing;
        private Maybe<IString> _ArtNoAssError = Maybe.Nothing;
        private Maybe<IString> _ChargeNoError = Maybe.Nothing;

        /// <summary>
        /// Order matters: the disable flag, date and version go straight to fields, while the five
        /// strings pass through their setters so each one is checked at once. Empty input therefore
        /// starts with a "To short" message on every checked field.
        /// </summary>
        public DeviceDataFactoryViewModel(uint deviceFlags, string deviceNumber, string trackingNumber, DateOnly productionDate,
            VersionExt productionVersion, string artNoProd, string artNoAss, string chargeNo)
        {
            _disableTempSensor = DeviceDataFactoryHelpers.DeviceFlags_GetTempSensorDisable(deviceFlags);
            SerialNumber = deviceNumber;
            TrackingNumber = trackingNumber;
            _productionDate = productionDate;
            _productionVersion = productionVersion;
            ArtNoProd = artNoProd;
            ArtNoAss = artNoAss;
            ChargeNo = chargeNo;
        }

        /// <summary>
        /// Blank model for a new device: empty strings, today's local date and all-ones device
        /// flags.
        /// </summary>
        public DeviceDataFactoryViewModel(VersionExt productionVersion)
            : this(uint.MaxValue, string.Empty, string.Empty, DateOnly.FromDateTime(DateTime.Now), productionVersion, string.Empty, string.Empty, string.Empty)
        { }

        /// <summary>
        /// Uses a version with empty text and all numbers zero.
        /// </summary>
        public DeviceDataFactoryViewModel()
            : this(new VersionExt(string.Empty, 0, 0, 0, string.Empty))
        { }

        public DeviceDataFactoryViewModel(DeviceDataFactory data)
            : this(data.DeviceFlags, data.SerialNumber, data.TrackingNumber, data.ProductionDate,
            data.ProductionVersion, data.ArtNoProd, data.ArtNoAss, data.ChargeNo)
        { }

        /// <summary>
        /// Keeps the stored strings and flags but restamps the date with today and takes the given
        /// version instead of the stored one.
        /// </summary>
        public DeviceDataFactoryViewModel(DeviceDataFactory data, VersionExt productionVersion)
            : this(data.DeviceFlags, data.SerialNumber, data.TrackingNumber, DateOnly.FromDateTime(DateTime.Now),
            productionVersion, data.ArtNoProd, data.ArtNoAss, data.ChargeNo)
        { }

        /// <summary>
        /// Presents the stored disable flag inverted, for a check box.
        /// </summary>
        public bool EnableTempSensor
        {
            get => !_disableTempSensor;
            set => _disableTempSensor = !value;
        }

        /// <summary>
        /// Accepts 6 to 8 characters: "12345" (5) is too short, "123456789" (9) too long, and
        /// "1234567" (7) passes and clears the message with an empty string, which the error setter
        /// turns into Nothing.
        /// </summary>
        private bool VerifySerialNumber()
        {
            if (_serialNumber.Length <= 5)
            {
                SerialNumberError = FixedStringHelpers.ToFixedString("To short");
                return false;
            }
            else if (_serialNumber.Length > 8)
            {
                SerialNumberError = FixedStringHelpers.ToFixedString("To long");
                return false;
            }
            else
            {
                SerialNumberError = FixedString.Empty;
            }
            return true;
        }

        public IString SerialNumberError
        {
            get => _SerialNumberError.Match(s => s, () => FixedString.Empty);
            set
            {
                // A null or empty value becomes Nothing, so assigning FixedString.Empty marks the
                // field valid.
                this.SetProperty(ref _SerialNumberError, value is null || value.Value.Length == 0 ?
                Maybe.Nothing
                : Maybe.FromValue(value), nameof(SerialNumberError));
                // IsSerialNumberValid is computed and has no setter, so its change is raised here
                // for bindings to refresh.
                OnPropertyChanged(nameof(IsSerialNumberValid));
            }
        }

        public bool IsSerialNumberValid => _SerialNumberError.IsNothing;

        /// <summary>
        /// Lets nullable analysis treat _serialNumber as set once the constructor assigns through
        /// this property.
        /// </summary>
        [MemberNotNull(nameof(_serialNumber))]
        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                this.SetExecuteProperty(ref _serialNumber, value, nameof(SerialNumber));
                // Runs after the store so the check sees the new value.
                VerifySerialNumber();
            }
        }

        /// <summary>
        /// Only a lower bound applies: six or more characters pass, with no upper limit.
        /// </summary>
        private bool VerifyTrackingNumber()
        {
            if (_trackingNumber.Length <= 5)
            {
                TrackingNumberError = FixedStringHelpers.ToFixedString("To short");
                return false;
            }
            else
            {
                TrackingNumberError = FixedString.Empty;
            }
            return true;
        }

        public IString TrackingNumberError
        {
            get => _TrackingNumberError.Match(s => s, () => FixedString.Empty);
            set
            {
                this.SetProperty(ref _TrackingNumberError, value is null || value.Value.Length == 0 ?
                Maybe.Nothing
                : Maybe.FromValue(value), nameof(TrackingNumberError));
                OnPropertyChanged(nameof(IsTrackingNumberValid));
            }
        }

        public bool IsTrackingNumberValid => _TrackingNumberError.IsNothing;

        [MemberNotNull(nameof(_trackingNumber))]
        public string TrackingNumber
        {
            get => _trackingNumber;
            set
            {
                this.SetExecuteProperty(ref _trackingNumber, value, nameof(TrackingNumber));
                VerifyTrackingNumber();
            }
        }

        /// <summary>
        /// Requires exactly 7 characters: 6 gives "To short" and 8 gives "To long".
        /// </summary>
        private bool VerifyArtNoProd()
        {
            if (_artNoProd.Length < 7)
            {
                ArtNoProdError = FixedStringHelpers.ToFixedString("To short");
                return false;
            }
            else if (_artNoProd.Length > 7)
            {
                ArtNoProdError = FixedStringHelpers.ToFixedString("To long");
                return false;
            }
            else
            {
                ArtNoProdError = FixedString.Empty;
            }
            return true;
        }

        public IString ArtNoProdError
        {
            get => _ArtNoProdError.Match(s => s, () => FixedString.Empty);
            set
            {
                this.SetProperty(ref _ArtNoProdError, value is null || value.Value.Length == 0 ?
                Maybe.Nothing
                : Maybe.FromValue(value), nameof(ArtNoProdError));
                OnPropertyChanged(nameof(IsArtNoProdValid));
            }
        }

        public bool IsArtNoProdValid => _ArtNoProdError.IsNothing;

        [MemberNotNull(nameof(_artNoProd))]
        public string ArtNoProd
        {
            get => _artNoProd;
            set
            {
                this.SetExecuteProperty(ref _artNoProd, value, nameof(ArtNoProd));
                VerifyArtNoProd();
            }
        }

        /// <summary>
        /// Same exact-length rule of 7 characters as the production article number.
        /// </summary>
        private bool VerifyArtNoAss()
        {
            if (_artNoAss.Length < 7)
            {
                ArtNoAssError = FixedStringHelpers.ToFixedString("To short");
                return false;
            }
            else if (_artNoAss.Length > 7)
            {
                ArtNoAssError = FixedStringHelpers.ToFixedString("To long");
                return false;
            }
            else
            {
                ArtNoAssError = FixedString.Empty;
            }
            return true;
        }

        public IString ArtNoAssError
        {
            get => _ArtNoAssError.Match(s => s, () => FixedString.Empty);
            set
            {
                this.SetProperty(ref _ArtNoAssError, value is null || value.Value.Length == 0 ?
                Maybe.Nothing
                : Maybe.FromValue(value), nameof(ArtNoAssError));
                OnPropertyChanged(nameof(IsArtNoAssValid));
            }
        }

        public bool IsArtNoAssValid => _ArtNoAssError.IsNothing;

        [MemberNotNull(nameof(_artNoAss))]
        public string ArtNoAss
        {
            get => _artNoAss;
            set
            {
                this.SetExecuteProperty(ref _artNoAss, value, nameof(ArtNoAss));
                VerifyArtNoAss();
            }
        }


        /// <summary>
        /// Requires exactly 5 characters.
        /// </summary>
        private bool VerifyChargeNo()
        {
            if (_chargeNo.Length < 5)
            {
                ChargeNoError = FixedStringHelpers.ToFixedString("To short");
                return false;
            }
            else if (_chargeNo.Length > 5)
            {
                ChargeNoError = FixedStringHelpers.ToFixedString("To long");
                return false;
            }
            else
            {
                ChargeNoError = FixedString.Empty;
            }
            return true;
        }

        public IString ChargeNoError
        {
            get => _ChargeNoError.Match(s => s, () => FixedString.Empty);
            set
            {
                this.SetProperty(ref _ChargeNoError, value is null || value.Value.Length == 0 ?
                Maybe.Nothing
                : Maybe.FromValue(value), nameof(ChargeNoError));
                OnPropertyChanged(nameof(IsChargeNoValid));
            }
        }

        public bool IsChargeNoValid => _ChargeNoError.IsNothing;

        [MemberNotNull(nameof(_chargeNo))]
        public string ChargeNo
        {
            get => _chargeNo;
            set
            {
                this.SetExecuteProperty(ref _chargeNo, value, nameof(ChargeNo));
                VerifyChargeNo();
            }
        }

        public DateOnly ProductionDate => _productionDate;

        public VersionExt ProductionVersion => _productionVersion;
        /// <summary>
        /// Builds the flags from the disable flag alone.
        /// </summary>
        private uint ToDeviceFlag()
        {
            return DeviceDataFactoryHelpers.DeviceFlags_Generate(_disableTempSensor);
        }
        /// <summary>
        /// Builds a new record from the current values whether or not the fields passed their
        /// checks.
        /// </summary>
        public DeviceDataFactory ToDeviceData()
        {
            return new DeviceDataFactory(ToDeviceFlag(), SerialNumber, TrackingNumber,
                ProductionDate, ProductionVersion, ArtNoProd, ArtNoAss, ChargeNo);
        }


        /// <summary>
        /// Combines only the serial and tracking number results; the article and charge number
        /// messages are not part of it.
        /// </summary>
        public bool IsOk => IsSerialNumberValid && IsTrackingNumberValid;
    }
}
