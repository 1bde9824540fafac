/*
 * Supports editing an existing setup package file. SetupEditDataViewModel receives control data
 * read from the file and copies the configuration into the shared editor data. It also copies the
 * package's name, description, serial and version bounds. The embedded firmware image and plugin
 * bytes are written to temporary files so the editor can refer to them by path, and Dispose
 * deletes those files. SetupEditDialogViewModel builds the shared data, the edit data and an
 * editor whose first step loads the file. It owns the edit data and disposes it; ShowDialog
 * triggers that through using once the modal window closes.
 */
using JetBrains.Annotations;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;
using DRAVANOR.MobileSens.SerialIf.GUI.Setup.Editor;

using DRAVANOR.Device.Sectors;

using System;
using System.IO;
using System.Threading.Tasks;

using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Setup Package for editing
    /// </summary>
    internal sealed class SetupEditDataViewModel : IDisposable
    {
        /// <summary>
        /// The same instance the editor uses; this class only writes into it.
        /// </summary>
        private readonly SetupEditorSetupDataViewModel SetupData;

        /// <summary>Setup Path</summary>
        public string Path { get; }
        /// <summary>Setup Package</summary>
        public SetupPackage SetupEdit { get; private set; }

        /// <summary>
        /// Non-null only after a temp file was written; Dispose treats null as nothing to delete.
        /// </summary>
        private string TempImagePath;
        private string TempPluginPath;

        public void SetData(IControlDataReadOnly controlData)
        {
            SetupData.SetConfiguration(controlData);
            // Requires controlData to carry a SetupFeature; its Setup package supplies the
            // editable fields.
            SetSetupEdit(controlData.Get<SetupFeature>().Setup);

        }
        /// <summary>
        /// Set current setup.
        /// </summary>
        /// <param name="setup">setup data</param>
        private void SetSetupEdit(SetupPackage setup)
        {
            SetupEdit = setup;

            // Optional fields are copied only when present; absent ones leave SetupData's current
            // values as they are, and each flag written inside its block is always true.
            if ( setup.HasDescription )
            {
                SetupData.UseDescription = setup.HasDescription;
                SetupData.DocumentXAML = setup.Description;
            }

            SetupData.Name = setup.Name;
            SetupData.Configure = setup.HasConfiguration;

            if ( setup.HasImage )
            {
                SetupData.UpdateFirmware = setup.HasImage;

                // The temp name gets a .seex extension, and ExtendFileName then adds the "Image"
                // marker.
                string path = System.IO.Path.ChangeExtension(System.IO.Path.GetTempFileName(), ".seex");
                TempImagePath = PathHelpers.ExtendFileName(path, "Image");

                using FileStream file = File.OpenWrite(TempImagePath);
                file.Write(setup.ApplicationImageData);

                SetupData.ImagePath = TempImagePath;
            }

            if ( setup.HasPlugin )
            {
                SetupData.UsePlugin = setup.HasPlugin;

                // Unlike the image, the plugin temp file keeps the extension GetTempFileName gives
                // it.
                string path = System.IO.Path.GetTempFileName();
                TempPluginPath = PathHelpers.ExtendFileName(path, "Plugin");

                using FileStream file = File.OpenWrite(TempPluginPath);
                file.Write(setup.PluginData);

                SetupData.PluginPath = TempPluginPath;
            }

            if ( setup.HasSerialNumber )
            {
                SetupData.UseSerial = setup.HasSerialNumber;
                SetupData.Serial = setup.SerialNumber;
            }

            if ( setup.HasVersionMin )
            {
                SetupData.UseMinVersion = setup.HasVersionMin;
                // MinVersion is updated in place through Set rather than replaced.
                SetupData.MinVersion.Set(setup.VersionMin);
            }

            if ( setup.HasVersionMax )
            {
                SetupData.UseMaxVersion = setup.HasVersionMax;
                SetupData.MaxVersion.Set(setup.VersionMax);
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Each temp file is deleted only if it exists and its path is then cleared, so a
            // second Dispose does nothing.
            if ( TempImagePath != null )
            {
                if (File.Exists(TempImagePath))
                {
                    File.Delete(TempImagePath);
                }

                TempImagePath = null;
            }

            if ( TempPluginPath != null )
            {
                if (File.Exists(TempPluginPath))
                {
                    File.Delete(TempPluginPath);
                }

                TempPluginPath = null;
            }
        }

        /// <summary>
        /// Create <see cref="SetupEditDataViewModel"/>.
        /// </summary>
        /// <param name="setupData">cache for editing package data</param>
        /// <param name="path">path to setup pacakge</param>
        public SetupEditDataViewModel(SetupEditorSetupDataViewModel setupData, string path)
        {
            SetupData = setupData;
            Path = path;
        }
    }

    /// <summary>
    /// View Model for <see cref="SetupEditDialogViewModel"/>
    /// </summary>
    public sealed class SetupEditDialogViewModel : DlgViewModelAsync, IDisposable
    {
        /// <summary>
        /// Owned by this dialog; disposing it removes the temp image and plugin files.
        /// </summary>
        private readonly SetupEditDataViewModel SetupEdit;
        private readonly SetupEditorSetupDataViewModel SetupData;

        public SetupEditorViewModel Editor { get; }

        /// <summary>
        /// Create <see cref="SetupEditDialogViewModel"/>.
        /// </summary>
        /// <param name="path">path to setup file</param>
        /// <param name="options">sector collection options</param>
        private SetupEditDialogViewModel(string path, SectorCollectionOptions options)
        {
            SetupData = new SetupEditorSetupDataViewModel(options);
            SetupEdit = new SetupEditDataViewModel(SetupData, path);
            // The load step writes through SetupEdit into SetupData, the same object the editor
            // displays.
            Editor = new SetupEditorViewModel(SetupData, new SetupEditLoadStepViewModel(SetupEdit));
        }

        public static void ShowDialog(string path, SectorCollectionOptions options)
        {
            using SetupEditDialogViewModel vm = new SetupEditDialogViewModel(path, options);
            SetupEditDialog dlg = new SetupEditDialog(vm);

            dlg.ShowDialog();
        }

        protected override async Task OnLoadedAsync()
        {
            await Editor.ExecuteAsync();

            // Runs once the editor's steps have completed.
            Close();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            SetupEdit.Dispose();
        }
    }
}
