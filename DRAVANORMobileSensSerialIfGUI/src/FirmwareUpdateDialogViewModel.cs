/*
 * View model for the firmware update dialog. The user picks a file, which is parsed into one or
 * more updater images. The user then selects one image and writes it to the connected device
 * through a device task command. When the dialog loads, it reads the hardware items from the
 * device over the application protocol and exposes them as strings. Device state-changed events
 * re-raise the notifications for Device, IsOpen, IsValid and command availability. Loading a new
 * file always clears the selection, so writing needs a fresh choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using JetBrains.Annotations;

using DRAVANOR.GUI;
using DRAVANOR.GUI.Device;
using DRAVANOR.MobileSens.SerialIf.Application;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// View Model vor <see cref="FirmwareUpdateDialog"/>.
    /// </summary>
    public class FirmwareUpdateDialogViewModel : DeviceCtrlAsyncDialogViewModel
    {
        /// <summary>
        /// Bound by the view; opens the file picker and replaces the image list.
        /// </summary>
        public RelayCommand CmdLoadImage { get; }
        /// <summary>
        /// Can run only while an image is selected; the predicate is re-evaluated when
        /// SelectedImage changes.
        /// </summary>
        public DeviceTaskActionCommand CmdWriteImage { get; }
        public UpdaterImageViewModel[] Images
        {
            get => _Images;
            set => SetProperty(ref _Images, value);
        }
        /// <summary>
        /// Null while nothing is selected; it has no backing field, so the SelectedImage setter
        /// raises its change notification.
        /// </summary>
        public FirmwareInfoViewModel FirmwareInfo => _SelectedImage?.Info;
        public UpdaterImageViewModel SelectedImage
        {
            get => _SelectedImage;
            set
            {
                SetProperty(ref _SelectedImage, value);

                // FirmwareInfo is derived from the selection, so it is re-notified on every
                // assignment.
                OnPropertyChanged(nameof(FirmwareInfo));

                // Makes CmdWriteImage re-check its SelectedImage-not-null predicate.
                OnCanExecuteChanged();
            }
        }
        /// <summary>
        /// Rebuilt on each read from _HWItems; empty until OnLoadedAsync has read the hardware
        /// info.
        /// </summary>
        public IEnumerable<IString> HWItems => DeviceHWItemHelpers.ToStrings(_HWItems);

        public FirmwareUpdateDialogViewModel([NotNull] IMobileSensViewModelProvider vmProvider)
            : base(vmProvider)
        {
            CmdLoadImage = new RelayCommand(OnLoadImage);

            CmdWriteImage = new DeviceTaskActionCommand(this, FixedStringHelpers.ToFixedString("Write Image"),
                OnWriteImage, () => SelectedImage is not null);
        }

        /// <summary>
        /// The using declaration disposes the view model after the modal dialog returns.
        /// </summary>
        public static void ShowDialog(IMobileSensViewModelProvider vmProvider)
        {
            using FirmwareUpdateDialogViewModel vm = new FirmwareUpdateDialogViewModel(vmProvider);

            FirmwareUpdateDialog dlg = new FirmwareUpdateDialog(vm);
            dlg.ShowDialog();
        }
        private void OnLoadImage()
        {
            Maybe<string> imageFile = FileHelperGUI.GetImageFile();
            // A cancelled picker leaves the list and selection unchanged.
            if (imageFile.IsNothing)
            {
                return;
            }

            Result<UpdaterImage[], IString> openRes = UpdateHelper.ParseImages(imageFile.Value);

            // On a parse error an error message is shown, and the previous images and selection
            // stay as they were.
            if (openRes.IsError)
            {
                MessageService.Send(MessageType.Error, FixedStringHelpers.ToFixedString("No Valid Image"), openRes.Error);

                return;
            }

            UpdaterImage[] images = openRes.Value;

            Images = images.ExecEach(m => new UpdaterImageViewModel(m)).ToArray();
            // Clearing the selection disables the write command until an image from the new list
            // is chosen.
            SelectedImage = null;
        }

        private Task OnWriteImage(MobileSens device, CancellationToken token, IActionGroup action)
        {
            // SelectedImage is non-null here because the command's predicate requires it; progress
            // is reported through action.
            return UpdateHelper.WriteFirmwareAsync(device, SelectedImage.Image, true, action);
        }

        protected override Task OnLoadedAsync()
        {
            // Runs OnLoad through the task handler, which supplies the application protocol.
            return DeviceTaskApplHelpers.ExecuteAppl(TaskHandler, OnLoad);

            async Task OnLoad(ApplicationProtocol proto, CancellationToken token)
            {
                Result<DeviceHWItem[], DRAVANOR.SerialIf.SerialIfError> hwRes = await proto.DeviceGetHWInfos();
                // A failed hardware query is silently ignored, and HWItems keeps its previous
                // (initially empty) value.
                if (hwRes.IsError)
                {
                    return;
                }

                _HWItems = hwRes.Value;
                // HWItems is computed, so the view must be told explicitly that the source array
                // changed.
                OnPropertyChanged(nameof(HWItems));
            }
        }

        protected override void DeviceVMProvider_DeviceStateChanged(MobileSens device, ISerialIfDeviceEvent @event)
        {
            // Events other than state changes are ignored.
            if (@event is not SerialIfDeviceStateChangedEv)
            {
                return;
            }

            OnPropertyChanged(nameof(Device));
            OnPropertyChanged(nameof(IsOpen));
            OnPropertyChanged(nameof(IsValid));
            // Commands re-evaluate against the new device state.
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Both arrays start empty, so bindings and HWItems never see null before loading.
        /// </summary>
        private UpdaterImageViewModel[] _Images = Array.Empty<UpdaterImageViewModel>();
        private DeviceHWItem[] _HWItems = Array.Empty<DeviceHWItem>();
        private UpdaterImageViewModel _SelectedImage;
    }
}
