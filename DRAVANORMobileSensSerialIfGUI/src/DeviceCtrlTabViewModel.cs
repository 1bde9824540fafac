namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A abstract class for tabs that represent a MobileSense Stream and can be controlled.
    /// </summary>
    public abstract class DeviceCtrlTabViewModel
        : DeviceCtrlViewModel
    {
        /// <summary>
        /// Base class that tracks whether its tab is selected and forwards selection changes to
        /// OnSelect and OnDeselect.
        /// </summary>
        public DeviceCtrlTabViewModel(IMobileSensViewModelProvider deviceVMProvider)
            : base (deviceVMProvider)
        {

        }

        /// <summary>
        /// Is true whenever the tab is currently selected.
        /// </summary>
        public bool IsSelected
        {
            get;
            private set;
        } = false;

        /// <summary>
        /// Invoked whenever the tab is activated.
        /// </summary>
        public void Select()
        {
            // IsSelected is set before OnSelect runs, so overrides already see the new state.
            IsSelected = true;
            OnSelect();
        }

        /// <summary>
        /// Invoked whenever the tab is deactivated.
        /// </summary>
        public void Deselect()
        {
            // IsSelected is cleared before OnDeselect runs, so overrides already see the tab as
            // inactive.
            IsSelected = false;
            OnDeselect();
        }

        /// <inheritdoc cref="Select"/>
        protected virtual void OnSelect() { }

        /// <inheritdoc cref="Deselect"/>
        protected virtual void OnDeselect() { }
    }
}
