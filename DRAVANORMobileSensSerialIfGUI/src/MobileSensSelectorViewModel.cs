#nullable enable

using System.Threading.Tasks;

using DRAVANOR.GUI;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A ViewModel, which provides a <see cref="MobileSensCollectorViewModel"/> to select
    /// and control a <see cref="MobileSensViewModel">SelectedDevice</see>.
    /// </summary>
    public class MobileSensSelectorViewModel : MobileSensCollectionHandlerViewModel
    {
        /// <inheritdoc cref="MobileSensCollectionHandlerViewModel.HasMoreThanOneDeviceSelectable"/>
        public bool HasMoreThanOneDeviceSelectable2 => Devices?.Count > 1;

        /// <summary>
        /// The <see cref="AsyncRelayCommand"/> to toggle the connection (<see cref="IMobileSensViewModelProvider.IsOpen"/>) to the <see cref="IMobileSensViewModelProvider.DeviceVM">SelectedDevice</see>.<br/>
        /// Is valid when <see cref="IMobileSensViewModelProvider.HasDevice"/> is <see langword="true"/>.
        /// </summary>
        /// <seealso cref="AsyncRelayCommand"/>
        public AsyncRelayCommand CmdToggleConnection { get; }

        /// <summary>
        /// Is <see langword="true"/> when the ViewModel should try to open the <see cref="DeviceVM">SelectedDevice</see> on change.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        public bool AutoConnect
        {
            get => _AutoConnect;
            set => SetProperty(ref _AutoConnect, value);
        }
        private bool _AutoConnect = true;

        /// <inheritdoc cref="MobileSensSelectorViewModel"/>
        /// <param name="collector">The <see cref="MobileSensCollectorViewModel"/> to create and provide ViewModels for all 
        /// connected <see cref="MobileSens"/>devices through its <see cref="MobileSensCollectorViewModel.Devices"/> Collection.</param>
        public MobileSensSelectorViewModel(MobileSensCollectorViewModel collector) : base(collector)
        {
            // CanExecute depends only on whether a device is selected, not on its open state.
            CmdToggleConnection = new AsyncRelayCommand(ToggleConnectionAsync, () => HasDevice, this);
        }

        /// <inheritdoc cref="MobileSensSelectorViewModel(MobileSensCollectorViewModel)"/>
        /// <param name="openCloseHandler">A <see cref="IMobileSensOpenCloseHandler"/> to customize the open and close methods of the <see cref="MobileSensViewModel.DeviceVM">SelectedDevice</see></param>
        public MobileSensSelectorViewModel(MobileSensCollectorViewModel collector, IMobileSensOpenCloseHandler openCloseHandler) : base(collector, openCloseHandler)
        {
            // Passing this ties the command to CanExecuteChanged raised by this view model.
            CmdToggleConnection = new AsyncRelayCommand(ToggleConnectionAsync, () => HasDevice, this);
        }

        /// <summary>
        /// An <see langword="async"/> delegate, which closes the <see cref="DeviceVM">SelectedDevice</see>.
        /// </summary>
        /// <returns>A <see cref="Task"/> to handle the operation, which resolves to
        /// a <see cref="Result{TError}"/><see cref="SerialIfError"/>, which describes the result of the operation.</returns>
        protected async Task<Result<SerialIfError>> CloseDeviceAsync()
        {
            if (!HasDevice)
            {
                return SerialIfError.NotAvailable;
            }
            // HasDevice guarantees a non-null TaskHandler through its nullable attributes.
            return await TaskHandler.Execute((device, token) => OpenCloseHandler.CloseAsync(device));
        }

        /// <summary>
        /// An <see langword="async"/> delegate, which toggles the connection of the <see cref="DeviceVM">SelectedDevice</see> between open and close.
        /// </summary>
        /// <returns>A <see cref="Task"/> to handle the operation, which resolves to
        /// a <see cref="Result{TError}"/><see cref="SerialIfError"/>, which describes the result of the operation.</returns>
        public async Task<Result<SerialIfError>> ToggleConnectionAsync()
        {
            if (!HasDevice)
            {
                return SerialIfError.NotAvailable;
            }
            // The toggle direction is decided from the cached IsOpen at the moment of the call.
            if (IsOpen)
            {// Device is open
                return await CloseDeviceAsync();
            }
            else
            {// Device is NOT open
                return await OpenDeviceAsync();
            }
        }

        /// <inheritdoc/>
        /// <remarks>Automatically opens the <see cref="MobileSensViewModel.DeviceVM">SelectedDevice</see>, if <see cref="AutoConnect"/> is <see langword="true"/>.</remarks>
        protected override void SelectedDeviceChanged()
        {
            // The command states follow every new selection; without auto connect, a selection or
            // with the device already open nothing more is done.
            OnCanExecuteChanged();
            if (!AutoConnect || !HasDevice || IsOpen)
            {
                return;
            }
            // The open result is discarded; failures are reported only through the handler's
            // logging and device events.
            _ = OpenDeviceAsync();
        }
    }
}
