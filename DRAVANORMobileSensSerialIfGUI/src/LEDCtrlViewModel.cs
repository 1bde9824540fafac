using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// View model for the LED control feature of the MobileSens.
/// </summary>
public sealed class LEDCtrlViewModel : DeviceTaskViewModel
{
    /// <summary>
    /// Creates a new instance of <see cref="LEDCtrlViewModel"/>.
    /// </summary>
    /// <param name="deviceTaskProvider">device task handler provider</param>
    public LEDCtrlViewModel(IDeviceTaskHandlerProvider deviceTaskProvider) : base(deviceTaskProvider)
    {
    }

    /// <summary>
    /// A mutex type value indicating to the gui if an action is currently taking place.
    /// </summary>
    private bool _IsBusy = false;

    /// <summary>
    /// A mutex type value indicating to the gui if an action is currently taking place.
    /// </summary>
    public bool IsBusy
    {
        get => this._IsBusy;
        private set
        {
            // Raises CanChange along with IsBusy so bound toggles enable or disable together.
            this.SetExecuteProperty(ref this._IsBusy, value,
                                    () =>
                                    {
                                        this.OnPropertyChanged(nameof(CanChange));
                                    });
        }
    }

    /// <summary>
    /// GUI Helper value to indicate if it is ok to enable the toggle buttons.
    /// </summary>
    public bool CanChange => !IsBusy;

    /// <summary>
    /// Enable LED's.
    /// </summary>
    private bool _Enable = false;

    /// <summary>
    /// Enable LED's.
    /// </summary>
    public bool Enable
    {
        get => this._Enable;
        set
        {
            // Changing Enable sends the whole LED state to the device.
            this.SetProperty(ref this._Enable, value, this.OnSetLED);
        }
    }

    /// <summary>
    /// Control 1st LED.
    /// </summary>
    private bool _LED0 = true;

    /// <summary>
    /// Control 1st LED.
    /// </summary>
    public bool LED0
    {
        get => this._LED0;
        set
        {
            this.SetProperty(
                ref this._LED0, value,
                () =>
                {
                    // LED2 aliases LED0, so its bindings must also be told of the change.
                    this.OnPropertyChanged(nameof(LED2));
                    this.OnSetLED();
                });
        }
    }

    /// <summary>
    /// Control 2nd LED.
    /// </summary>
    private bool _LED1 = false;

    /// <summary>
    /// Control 2nd LED.
    /// </summary>
    public bool LED1
    {
        get => this._LED1;
        set
        {
            this.SetProperty<bool>(
                ref this._LED1, value,
                () =>
                {
                    // LED3 aliases LED1; keeps both bindings in sync.
                    this.OnPropertyChanged(nameof(LED3));
                    this.OnSetLED();
                });
        }
    }

    /// <summary>
    /// Control 1st LED (alias).
    /// </summary>
    public bool LED2
    {
        get => this.LED0;
        set => this.LED0 = value;
    }

    /// <summary>
    /// Control 2nd LED (alias).
    /// </summary>
    public bool LED3
    {
        get => this.LED1;
        set => this.LED1 = value;
    }

    /// <summary>
    /// Called when the device LED state should be updated.
    /// </summary>
    private void OnSetLED()
    {
        // A change made while a request is in flight is not sent; the device holds the previous
        // state until the next change.
        if (this.IsBusy || !this.HasDevice)
        {
            return;
        }

        // Set before the task starts so a second toggle cannot start a parallel request.
        this.IsBusy = true;
        DeviceApplTasks.DeviceSetLED(this.TaskHandler, Enable, LED0, LED1,
                                  (_) =>
                                  {
                                      // Cleared in the completion callback whatever the result, so
                                      // the controls always come back.
                                      this.IsBusy = false;
                                      return;
                                  });
    }
}
