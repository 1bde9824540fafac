namespace DRAVANOR.GUI
{
    /// <summary>
    /// Value descriptor factory with display view model conected..
    /// </summary>
    public class ValueDescrFactoryViewModel : ViewModelBase
    {
        public ValueDescrFactory FactoryDescr { get; }
        /// <summary>
        /// Name and Descr read through FactoryDescr on every access, and no change notification is
        /// raised for them.
        /// </summary>
        public string Name => FactoryDescr.Name;
        public string Descr => FactoryDescr.Factory.Descr;

        /// <param name="factoryDescr">The factory descriptor</param>
        public ValueDescrFactoryViewModel(ValueDescrFactory factoryDescr)
        {
            FactoryDescr = factoryDescr;
        }
    }
}
