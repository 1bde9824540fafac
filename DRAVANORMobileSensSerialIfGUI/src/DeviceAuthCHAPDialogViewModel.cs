using System.Windows;

using DRAVANOR.Cryptography;
using DRAVANOR.GUI;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// Dialog viewmodel for the CHAP authentication.
/// </summary>
public class DeviceAuthCHAPDialogViewModel : DlgViewModel<XoRChallengeAuthenticator>
{
    /// <summary>
    /// Challenge.
    /// </summary>
    public string challenge = "";

    /// <summary>
    /// Response.
    /// </summary>
    public string response = "";

    /// <summary>
    /// Error reason.
    /// </summary>
    private string _errorReason = "";

    /// <summary>
    /// Private device reference.
    /// </summary>
    private readonly MobileSens Device;

    /// <summary>
    /// Private device response state flag.
    /// </summary>
    private bool _isResponseValid;

    /// <summary>
    /// Challenge.
    /// </summary>
    public string Challenge
    {
        get => this.challenge;
        private set
        {
            this.SetProperty(ref this.challenge, value);
        }
    }

    /// <summary>
    /// Response
    /// </summary>
    public string Response
    {
        get => this.response;
        set
        {
            this.SetExecuteProperty(ref this.response, value);
            // Every edit re-validates, so the valid and error state follow the typed text.
            this.CheckResponse();
        }
    }

    /// <summary>
    /// Denotes if the entered response is valid.
    /// </summary>
    public bool IsResponseValid
    {
        get => this._isResponseValid;
        set
        {
            this.SetExecuteProperty(ref this._isResponseValid, value);
        }
    }

    /// <summary>
    /// Error reason message.
    /// </summary>
    public string ErrorReason
    {
        get => this._errorReason;
        set
        {
            this.SetProperty(ref this._errorReason, value);
            // IsError depends on validity, which CheckResponse sets before ErrorReason, so the
            // notice carries the current value.
            this.OnPropertyChanged(nameof(IsError));
        }
    }

    /// <summary>
    /// GUI helper value indicating if an error is present in the dialog.
    /// </summary>
    public bool IsError => !this.IsResponseValid;

    /// <summary>
    /// OK is allowed only for a valid response.
    /// </summary>
    public override bool AllowOk => this.IsResponseValid;

    /// <summary>
    /// Checks the authentication response for its validation.
    /// </summary>
    private void CheckResponse()
    {
        // An empty response goes through the same check; the OK state follows only its result.
        Result<string> res = this.Response.ValidateBlock();
        this.IsResponseValid = res.IsOk;
        this.ErrorReason = res.IsError ? res.Error : string.Empty;
    }

    /// <summary>
    /// Create a new viewmodel for the given device.
    /// </summary>
    public DeviceAuthCHAPDialogViewModel(MobileSens device)
    {
        this.Device = device;
    }

    /// <summary>
    /// Private window loaded handler.
    /// </summary>
    protected override void OnLoaded()
    {
        // The challenge is fetched once when the window loads.
        Result<byte[], SerialIfError> res = this.Device.GetChallenge();

        if (res.IsError)
        {
            System.Windows.MessageBox.Show(WindowHandler.Instance.ActiveWindow,
                                           res.GetErrorMessage().Value,
                                           "Failed to Get Challenge".ToFixedString().Value,
                                           MessageBoxButton.OK, MessageBoxImage.Error);

            // Without a challenge the dialog closes as cancelled.
            this.Cancel();
            return;
        }

        // The challenge is shown in the same block format that the response is parsed from.
        this.Challenge = res.Value.ToBlockString();
    }

    /// <summary>
    /// Private window ok handler.
    /// </summary>
    protected override void OnOk()
    {
        // OK is ignored while AllowOk is false.
        if (this.AllowOk)
        {
            // The authenticator is built from the response block.
            this.Ok(new XoRChallengeAuthenticator(this.Response.ToBlock()));
        } 
    }

    /// <summary>
    /// Shows an instance of <see cref="DeviceAuthCHAPDialog"/> with <paramref name="vm"/>.
    /// </summary>
    /// <param name="vm">UI parent data context</param>
    /// <returns>The dialog result of <paramref name="vm"/>.</returns>
    public static XoRChallengeAuthenticator ShowDialog(DeviceAuthCHAPDialogViewModel vm)
    {
        DeviceAuthCHAPDialog window = new(vm, WindowHandler.Instance.ActiveWindow);
        window.ShowDialog();
        // A cancelled dialog returns whatever Result the view model holds.
        return vm.Result;
    }
    
    /// <summary>
    /// Creates a dialog for gui authentication.
    /// </summary>
    /// <param name="device">device to interface with</param>
    /// <returns>
    /// The <see cref="XoRChallengeAuthenticator"/> built from the entered response, as the dialog result.
    /// </returns>
    public static XoRChallengeAuthenticator GetAuth(MobileSens device)
    {
        DeviceAuthCHAPDialogViewModel vm = new(device);
        // ShowDialog's own return value is dropped; vm.Result is read directly.
        DeviceAuthCHAPDialogViewModel.ShowDialog(vm);
        return vm.Result;
    }
}
