/*
 * Collects the PC time, device time, reviser and comment for an export and turns them into a
 * PriInfo. It counts as valid as soon as the reviser is not empty; the comment may stay empty.
 */
using System;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A ViewModel for the DeviceExporterDialog
    /// </summary>
    public class PriInfoViewModel : ViewModelBase
    {
        #region PCTime
        /// <summary>
        /// Both times hold the construction time until UpdateTime sets them.
        /// </summary>
        private DateTime _PCTime = DateTime.Now;

        public DateTime PCTime
        {
            get => _PCTime;
            set => SetProperty(ref _PCTime, value);
        }
        #endregion PCTime

        #region DeviceTime
        private DateTime _DeviceTime = DateTime.Now;

        public DateTime DeviceTime
        {
            get => _DeviceTime;
            set => SetProperty(ref _DeviceTime, value);
        }
        #endregion DeviceTime

        #region Reviser

        private string _Reviser = string.Empty;
        public string Reviser
        {
            get => _Reviser;
            // Changing Reviser, and likewise Comment, also raises IsValid so bindings re-evaluate
            // it.
            set => SetProperty(ref _Reviser, value, () => OnPropertyChanged(nameof(IsValid)));
        }
        #endregion Reviser

        #region Comment

        private string _Comment = string.Empty;
        public string Comment
        {
            get => _Comment;
            set => SetProperty(ref _Comment, value, () => OnPropertyChanged(nameof(IsValid)));
        }
        #endregion Comment


        public bool CheckValid()
        {
            return Reviser.Length > 0;
        }
        public bool IsValid
        {
            get => CheckValid();
        }
        public void UpdateTime(DateTime pcTime, DateTime deviceTime)
        {
            DeviceTime = deviceTime;
            PCTime = pcTime;
        }

        /// <summary>
        /// Takes the current values as they are now; DateTime is a value type and strings are
        /// immutable, so later edits do not alter them.
        /// </summary>
        public PriInfo GetPriInfo()
        {
            return new PriInfo(PCTime, DeviceTime, Reviser, Comment);
        }
    }

}
