/*
 * Lets the user edit the internal, public and post sector options plus the post enable flag of a
 * SectorCollectionOptions. Each part is taken through its Clone and wrapped in a
 * SectorOptionsViewModel, so edits go to those returned objects. GetOptions then builds a new
 * SectorCollectionOptions from them and the current flag.
 */
using DRAVANOR.Device.Sectors;

namespace DRAVANOR.GUI.Device.Sectors
{
    public class SectorCollectionOptionsViewModel : ViewModelBase
    {
        private readonly SectorOptions _Internal;
        public SectorOptionsViewModel Internal { get; }
        private readonly SectorOptions _Public;
        public SectorOptionsViewModel Public { get; }
        private readonly SectorOptions _Post;
        public SectorOptionsViewModel Post { get; }
        private bool _PostEnable;
        public bool PostEnable
        {
            get => _PostEnable;
            set => SetProperty(ref _PostEnable, value);
        }

        public SectorCollectionOptionsViewModel(SectorCollectionOptions model)
        {
            _Internal = model.Internal.Clone();
            Internal = new SectorOptionsViewModel(_Internal);
            _Public = model.Public.Clone();
            Public = new SectorOptionsViewModel(_Public);
            _Post = model.PostValue.Clone();
            Post = new SectorOptionsViewModel(_Post);
            _PostEnable = model.EnPost;
        }

        public SectorCollectionOptions GetOptions()
        {
            // The constructor's argument order is public, internal, post, enable, which differs
            // from the order of the fields here.
            return new SectorCollectionOptions(_Public, _Internal, _Post, _PostEnable);
        }
    }
}
