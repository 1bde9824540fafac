namespace DRAVANOR.Plot.GUI
{
    namespace settings
    {
        /// <summary>
        /// Delegate for settings updated callback.
        /// </summary>
        public delegate void SettingsUpdatedCallback();
    }
}
