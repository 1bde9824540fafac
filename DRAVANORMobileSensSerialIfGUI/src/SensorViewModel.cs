using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// ViewModel of <see cref="ISensor"/>.
    /// </summary>
    public class SensorViewModel : ViewModelBase<ISensor>
    {
        /// <inheritdoc cref="ISensor.ID"/>
        public ushort ID => Model.ID;

        /// <inheritdoc cref="ISensor.Name"/>
        public string Name => Model.Name;

        /// <inheritdoc cref="ISensor.IsConfigured"/>
        public bool IsConfigured => Model.IsConfigured;

        /// <inheritdoc cref="ISensor.DataSize"/>
        public uint DataSize => Model.DataSize;

        /// <inheritdoc />
        public SensorViewModel(ISensor model) : base(model)
        {
        }
    }
}
