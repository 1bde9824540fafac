/*
 * Shows the encryption, CRC and compression settings of a SectorOptions as display names and
 * writes a chosen name back as its enum value. Each setting uses a pair of parallel arrays built
 * from Enum.GetValues, so names[i] always belongs to values[i], and lookups go from one array to
 * the other by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVANOR.GUI.Device.Sectors
{
    public class SectorOptionsViewModel : ViewModelBase<DRAVANOR.Device.Sectors.SectorOptions>
    {
        public SectorOptionsViewModel(DRAVANOR.Device.Sectors.SectorOptions model) : base(model)
        {
            // Field initializers run before this body, so the arrays already exist here. Each
            // model value must be one of its enum's defined members, otherwise IndexOf returns -1
            // and the array access throws.
            m_Crypt = cryptNames[Array.IndexOf(cryptValues, model.Crypt)];
            m_Crc = crcNames[Array.IndexOf(crcValues, model.CRC)];
            m_Compression = compressionNames[Array.IndexOf(compressionValues, model.Compression)];
        }

        public IEnumerable<string> CryptValues => cryptNames;
        private string m_Crypt;
        public string Crypt
        {
            get => m_Crypt;
            set
            {
                int index = Array.IndexOf(cryptNames, value);
                // A name outside the list is ignored without changing the model or raising a
                // notification.
                if (index == -1)
                    return;
                // The model is updated before the change notification, so listeners reading the
                // model see the new value.
                Model.Crypt = cryptValues[index];
                SetProperty(ref m_Crypt, value);
            }
        }

        public IEnumerable<string> CrcValues => crcNames;
        private string m_Crc;
        public string CRC
        {
            get => m_Crc;
            set
            {
                int index = Array.IndexOf(crcNames, value);
                if (index == -1)
                    return;
                Model.CRC = crcValues[index];
                SetProperty(ref m_Crc, value);
            }
        }

        public IEnumerable<string> CompressionValues => compressionNames;
        private string m_Compression;
        public string Compression
        {
            get => m_Compression;
            set
            {
                int index = Array.IndexOf(compressionNames, value);
                if (index == -1)
                    return;
                Model.Compression = compressionValues[index];
                SetProperty(ref m_Compression, value);
            }
        }

        /// <summary>
        /// Each names array holds the helper's display text for the enum values in the same order
        /// as the values array.
        /// </summary>
        private readonly CryptTypes[] cryptValues = Enum.GetValues<CryptTypes>();
        private readonly string[] cryptNames = Enum.GetValues<CryptTypes>().Select(val => CryptHelper.GetCryptName(val)).ToArray();
        private readonly CrcTypes[] crcValues = Enum.GetValues<CrcTypes>();
        private readonly string[] crcNames = Enum.GetValues<CrcTypes>().Select(val => CRCHelpers.GetCRCName(val)).ToArray();
        private readonly CompressionTypes[] compressionValues = Enum.GetValues<CompressionTypes>();
        private readonly string[] compressionNames = Enum.GetValues<CompressionTypes>().Select(val => CompressionHelper.GetCompressionName(val)).ToArray();
    }
}
