/*
 * Wraps a device task handler as a control whose name and brand come from that handler and whose
 * control data must carry the same brand.
 */
using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf;


public class MobileSenseControl : Control, IMobileSensControl, ICloneable<MobileSenseControl> {
    public MobileSenseControl(Tasks.IDeviceTaskHandler taskHandler) {
        this.TaskHandler = taskHandler;
        _Data = new ControlData(Brand);
    }

    public MobileSenseControl(Tasks.IDeviceTaskHandler taskHandler, IControlData data) : this(taskHandler) {
        // A mismatched brand throws IOException before any data is copied.
        if (!Brand.Equals(data.Brand))
            throw new IOException("Invalid data Brand");

        _Data.Replace(data);
    }

    public Tasks.IDeviceTaskHandler TaskHandler { get; }


    ControlData _Data { get; }
    public override IControlData Data => _Data;

    public override IString Name => TaskHandler.Title;
    public override IBrand Brand => TaskHandler.Brand;

    public new MobileSenseControl Clone() {
        var clone = new MobileSenseControl(TaskHandler);
        // Each data entry is cloned into the new control, so the copy shares only the task
        // handler.
        foreach (var data in Data.Data) {
            clone.Data.Replace(data.Clone());
        }

        return clone;
    }

    IMobileSensControl ICloneable<IMobileSensControl>.Clone() => Clone();
}
