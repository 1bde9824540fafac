/*
 * Wraps a Record for the UI, building a description view model from the record's header once in
 * the constructor and exposing that model's title.
 */
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// ViewModel for a <see cref="Record"/>.
    /// </summary>
    public class RecordViewModel : ViewModelBase
    {
        public Record Model { get; }

        public RecordDescrViewModel RecordDescrVM { get; }

        public string Title => RecordDescrVM.Title;

        public RecordViewModel(Record model)
        {
            Model = model;
            RecordDescrVM = new(Model.Header);
        }
    }
}
