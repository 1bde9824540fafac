/*
 * Holds the user-editable device fields and converts them back to a DeviceDataUser. The setters
 * only store and notify. The length checks run when IsOk is read, which calls the four Verify
 * methods in order and stops at the first failure. The dialog model re-reads IsOk through AllowOk
 * on each property change, so the limits take effect without separate error properties.
 */
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using System;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{

    public class DeviceDataUserViewModel : DRAVANOR.GUI.ViewModelBase
    {
        private string _customer;
        private string _deviceDescription;
        private string _deviceNumber;
        private DateOnly _installDate;
        private string _customText;

        /// <summary>
        /// Fields are assigned directly, so constructing runs no checks and raises no change
        /// notifications.
        /// </summary>
        public DeviceDataUserViewModel(string customer, string deviceDescription, string deviceNumber, DateOnly installDate, string customText)
        {
            _customer = customer;
            _deviceDescription = deviceDescription;
            _deviceNumber = deviceNumber;
            _installDate = installDate;
            _customText = customText;
        }

        public DeviceDataUserViewModel()
            : this(string.Empty, string.Empty, string.Empty, DateOnly.FromDateTime(DateTime.Now), string.Empty)
        { }

        /// <summary>
        /// data must be non-null, since its members are read directly; the dialog model checks this
        /// before choosing this overload.
        /// </summary>
        public DeviceDataUserViewModel(DeviceDataUser data)
            : this(data.Customer, data.DeviceDescription, data.DeviceNumber, data.InstallDate, data.CustomText)
        { }

        /// <summary>
        /// Passes for up to 20 characters; a 21-character name makes IsOk false.
        /// </summary>
        private bool VerifyCustomer()
        {
            if (_customer.Length < 0)
            {
                return false;
            }
            if (_customer.Length > 20)
            {
                return false;
            }

            return true;
        }
        public string Customer
        {
            get => _customer;
            set => this.SetExecuteProperty(ref _customer, value, nameof(Customer));
        }

        private bool VerifyDeviceDescription()
        {
            if (_deviceDescription.Length < 0)
            {
                return false;
            }
            if (_deviceDescription.Length > 20)
            {
                return false;
            }

            return true;
        }
        public string DeviceDescription
        {
            get => _deviceDescription;
            set => this.SetExecuteProperty(ref _deviceDescription, value, nameof(DeviceDescription));
        }

        /// <summary>
        /// The device number limit is 10 characters, so an 11-character entry fails.
        /// </summary>
        private bool VerifyDeviceNumber()
        {
            if (_deviceNumber.Length < 0)
            {
                return false;
            }
            if (_deviceNumber.Length > 10)
            {
                return false;
            }
            return true;
        }
        public string DeviceNumber
        {
            get => _deviceNumber;
            set => this.SetExecuteProperty(ref _deviceNumber, value, nameof(DeviceNumber));
        }

        /// <summary>
        /// Read-only here: the install date comes from the constructor, which is today's date for a
        /// blank model.
        /// </summary>
        public DateOnly InstallDate => _installDate;

        /// <summary>
        /// Puts no upper limit on the text.
        /// </summary>
        private bool VerifyCustomText()
        {
            if (_customText.Length < 0)
            {
                return false;
            }
            return true;
        }
        public string CustomText
        {
            get => _customText;
            set => this.SetExecuteProperty(ref _customText, value, nameof(CustomText));
        }


        public DeviceDataUser ToDeviceData()
        {
            return new DeviceDataUser(Customer, DeviceDescription, DeviceNumber, InstallDate, CustomText);
        }

        /// <summary>
        /// Evaluated on each read, so it reflects the current strings.
        /// </summary>
        public bool IsOk => VerifyCustomer() && VerifyDeviceDescription() && VerifyDeviceNumber() && VerifyCustomText();
    }
}
