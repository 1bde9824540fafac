namespace DRAVANOR.MobileSens.SerialIf.Tasks
{
    /// <summary>
    /// A job waiting in a <see cref="DeviceTaskHandler"/>.
    /// </summary>
    public interface IDeviceTask
    {
        bool IsCancellationRequested { get; }

        /// <summary>
        /// Ends the job as cancelled without running it.
        /// </summary>
        void SetCanceled();

        /// <summary>
        /// Runs the job on the device; its outcome completes the job's task.
        /// </summary>
        Task Execute(MobileSens device);
    }
}
