using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// Type wrapper for access to internal and external flash.
/// </summary>
public class MemoryAccessDialogViewModel : DeviceCtrlDialogViewModel
{
    /// <summary>
    /// Address setting.
    /// </summary>
    private uint _Address = 0;

    /// <summary>
    /// Address setting.
    /// </summary>
    public uint Address
    {
        get => this._Address;
        set
        {
            this.SetProperty(ref this._Address, value,
                             () =>
                             {
                                 this.OnPropertyChanged(nameof(AddrString));
                             });
        }
    }

    /// <summary>
    /// Gui string version of <see cref="Address"/>.
    /// </summary>
    public string AddrString
    {
        // Shown as uppercase hex with no prefix; e.g. 4096 shows as "1000".
        get => this.Address.ToString("X");
        set
        {
            // Text that is not valid hex is ignored and the last valid address is kept.
            if (!uint.TryParse(value, NumberStyles.HexNumber, null, out uint addr))
            {
                return;
            }
            this.Address = addr;
        }
    }

    /// <summary>
    /// Size setting.
    /// </summary>
    private uint _Size = 0;

    /// <summary>
    /// Size setting.
    /// </summary>
    public uint Size
    {
        get => this._Size;
        set
        {
            this.SetProperty(ref this._Size, value,
                             () =>
                             {
                                 this.OnPropertyChanged(nameof(SizeString));
                             });
        }
    }

    /// <summary>
    /// Gui string version of <see cref="Size"/>.
    /// </summary>
    public string SizeString
    {
        // Uppercase hex as well; e.g. 32768 shows as "8000".
        get => this.Size.ToString("X");
        set
        {
            // Bad hex input leaves Size unchanged.
            if (!uint.TryParse(value, NumberStyles.HexNumber, null, out uint size))
            {
                return;
            }
            this.Size = size;
        }
    }

    /// <summary>
    /// Names of the memory access targets.
    /// </summary>
    private readonly string[] _Targets = new string[]
    {
        "Internal Flash",
        "External Flash"
    };

    /// <summary>
    /// Gui targets enumeration.
    /// </summary>
    public System.Collections.Generic.IEnumerable<string> Targets => this._Targets;

    /// <summary>
    /// Selected target for memory access.
    /// </summary>
    private int _SelectedTarget = 0;

    /// <summary>
    /// Selected target for memory access.
    /// </summary>
    public int SelectedTarget
    {
        get => this._SelectedTarget;
        set
        {
            this.SetExecuteProperty(ref this._SelectedTarget, value);
        }
    }

    /// <summary>
    /// Enumeration type for memory targets.
    /// </summary>
    private enum MemoryAccessTarget
    {
        /// <summary>
        /// Internal flash memory target.
        /// </summary>
        Internal = 0,

        /// <summary>
        /// External flash memory target.
        /// </summary>
        External = 1
    }

    /// <summary>
    /// Selected memory access target.
    /// </summary>
    private MemoryAccessTarget Target
    {
        // The index maps straight onto the enum, so the Targets order must match Internal = 0,
        // External = 1.
        get => (MemoryAccessTarget)this.SelectedTarget;
    }

    /// <summary>
    /// Is internal target selected?
    /// </summary>
    public bool IsTargetInternal
    {
        get => this.Target is MemoryAccessTarget.Internal;
    }

    /// <summary>
    /// Is external target selected?
    /// </summary>
    public bool IsTargetExternal
    {
        get => this.Target is MemoryAccessTarget.External;
    }

    /// <summary>
    /// Command to erase selected memory area.
    /// </summary>
    public DeviceTaskApplActionCommand CmdErase { get; }

    /// <summary>
    /// Command to write selected memory area.
    /// </summary>
    public DeviceTaskApplActionCommand CmdWrite { get; }

    /// <summary>
    /// Command to read selected memory area.
    /// </summary>
    public DeviceTaskApplActionCommand CmdRead { get; }

    /// <summary>
    /// Data path.
    /// </summary>
    public string _DataPath = string.Empty;

    /// <summary>
    /// Data path.
    /// </summary>
    public string DataPath
    {
        get => this._DataPath;
        set
        {
            this.SetProperty(ref this._DataPath, value);
        }
    }

    /// <summary>
    /// View of binary data.
    /// </summary>
    public BinDataViewModel _DataVM;

    /// <summary>
    /// View of binary data.
    /// </summary>
    public BinDataViewModel DataVM => this._DataVM;

    /// <summary>
    /// Loaded data.
    /// </summary>
    private byte[] _Data = null;

    /// <summary>
    /// Loaded data.
    /// </summary>
    public byte[] Data
    {
        get => this._Data;
        set
        {
            this.SetExecuteProperty(ref this._Data, value,
                                    () =>
                                    {
                                        // The view is rebuilt on every data change, using the
                                        // current Address as its base offset and 32768 as the
                                        // third argument.
                                        this._DataVM = new (this.Data, (int)this.Address, 32768);
                                        this.OnPropertiesChanged(nameof(HasData), nameof(DataVM));
                                    });
        }
    }

    /// <summary>
    /// <see href="https://stackoverflow.com/questions/23279712/what-is-the-meaning-of-the-memberisnotnullwhen-attribute-in-c-sharp-8"/>
    /// </summary>
    [MemberNotNullWhen(true, nameof(Data), nameof(DataVM))]
    public bool HasData => this.Data is not null && this.DataVM is not null && this.Size != 0;

    /// <summary>
    /// Command to load data.
    /// </summary>
    public RelayCommand CmdDataLoad { get; }

    /// <summary>
    /// Command to save data.
    /// </summary>
    public RelayCommand CmdDataSave { get; }

    /// <summary>
    /// Creates a new device control memory access dialog viewmodel.
    /// </summary>
    /// <param name="deviceVMProvider">provider of the mobilesens device viewmodel instance</param>
    public MemoryAccessDialogViewModel(IMobileSensViewModelProvider deviceVMProvider) : base(deviceVMProvider)
    {
        this.CmdErase = new(this.DeviceVMProvider, "Erase".ToFixedString(), this.OnEraseAsync);
        this.CmdWrite = new(this.DeviceVMProvider, "Write".ToFixedString(), this.OnWriteAsync);
        this.CmdRead  = new(this.DeviceVMProvider,  "Read".ToFixedString(), this.OnReadAsync);
        this.CmdDataLoad = new(this.OnDataLoad);
        // Save is enabled only while HasData holds.
        this.CmdDataSave = new(this.OnDataSave, () => this.HasData, this);
    }

    /// <summary>
    /// Create a new <see cref="MemoryAccessDialogViewModel"/> viewmodel instance and shows a <see cref="MemoryAccessDialog"/> dialog window.
    /// </summary>
    public static void ShowDialog(IMobileSensViewModelProvider deviceVMProvider)
    {
        using MemoryAccessDialogViewModel vm = new(deviceVMProvider);
        MemoryAccessDialog window = new(vm);

        window.ShowDialog();
    }

    /// <summary>
    /// Erase task handler.
    /// </summary>
    private async Task OnEraseAsync(ApplicationProtocol proto, CancellationToken token, IActionGroup group)
    {
        using IAction action = group.AddAction("Erase".ToFixedString());

        // Internal erases through the data-flash call, External through the flash call; any other
        // index throws.
        Result<SerialIfError> result = this.Target switch
        {
            MemoryAccessTarget.Internal => await proto.MemoryDataFlashEraseAsync(this.Address, this.Size),
            MemoryAccessTarget.External => await proto.MemoryFlashEraseAsync(this.Address, this.Size),
            _ => throw new System.ArgumentException("Invalid Target"),
        };

        if (result.IsError)
        {
            action.SetError(result.GetErrorMessage());
        }
    }

    /// <summary>
    /// Write task handler.
    /// </summary>
    private async Task OnWriteAsync(ApplicationProtocol proto, CancellationToken token, IActionGroup group)
    {
        // Without data or with zero size nothing is written.
        if (!this.HasData)
        {
            return;
        }

        using IProgressAction action = group.AddProgressByteHumanAction("Write".ToFixedString(), this.Size);

        // Only the first Size bytes are sent; a Size larger than the buffer is an error.
        if (this.Size > this.Data.Length)
        {
            action.SetError("Size exceeds the loaded data".ToFixedString());
            return;
        }

        Result<SerialIfError> result = this.Target switch
        {
            MemoryAccessTarget.Internal => await proto.MemoryDataFlashWriteAsync(
                                                this.Address, this.Data[..((int)this.Size)], action),
            MemoryAccessTarget.External => await proto.MemoryFlashWriteAsync(
                                                this.Address, this.Data[..((int)this.Size)], action),
            _ => throw new System.ArgumentException("Invalid Target"),
        };

        if (result.IsError)
        {
            action.SetError(result.GetErrorMessage());
        }
    }

    /// <summary>
    /// Read task handler.
    /// </summary>
    private async Task OnReadAsync(ApplicationProtocol proto, CancellationToken token, IActionGroup group)
    {
        // A read needs service mode and a non-zero size.
        if (!this.IsService || this.Size is 0)
        {
            return;
        }

        using IProgressAction action = group.AddProgressByteHumanAction("Read".ToFixedString(), this.Size);

        Result<System.IO.MemoryStream, SerialIfError> dataRes = this.Target switch
        {
            MemoryAccessTarget.Internal => await proto.MemoryDataFlashReadAsync(this.Address, this.Size, action),
            MemoryAccessTarget.External => await proto.MemoryFlashReadAsync(this.Address, this.Size, action),
            _ => throw new System.ArgumentException("Invalid Target"),
        };

        if (dataRes.IsError)
        {
            action.SetError(dataRes.GetErrorMessage());
            // On a failed read the previous Data is kept.
            return;
        }

        // Setting Data rebuilds the view at the current Address.
        this.Data = dataRes.Value.ToArray();
    }

    /// <summary>
    /// Data loader handler.
    /// </summary>
    private void OnDataLoad()
    {
        string? path = FileRequests.OpenFile(this.DataPath);
        if (path is null)
        {
            return;
        }

        byte[] data = System.IO.File.ReadAllBytes(path);
        // Size follows the loaded file length, so a write then sends the whole file; it is set
        // before Data, so HasData and the save command are evaluated with the new size.
        this.Size = (uint)data.Length;
        this.Data = data;
        this.DataPath = path;
    }

    /// <summary>
    /// Data saver handler.
    /// </summary>
    private void OnDataSave()
    {
        if (!this.HasData)
        {
            return;
        }

        // A cancelled dialog leaves the path and data unchanged.
        string? path = FileRequests.NewFile(this.DataPath);
        if (path is null)
        {
            return;
        }

        // The full buffer is saved, even when Size is smaller.
        System.IO.File.WriteAllBytes(path, this.Data);
        this.DataPath = path;
    }

}
