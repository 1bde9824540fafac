using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// The view model for the <see cref="BinDataViewer"/>.
    /// </summary>
    public sealed class BinDataViewModel : ViewModelBase
    {
        /// <summary>
        /// The current string representation of the addresses.
        /// </summary>
        public string _Addresses = string.Empty;
        /// <summary>
        /// The current string representation of the hex data.
        /// </summary>
        public string _HexData = string.Empty;
        /// <summary>
        /// The current string representation of ascii data.
        /// </summary>
        public string _StringData = string.Empty;
        /// <summary>
        /// The current page of the page to display.
        /// </summary>
        private int _Page = 0;
        /// <summary>
        /// The base offset of the displayed page.
        /// </summary>
        private int _PageAddr = 0;
        /// <summary>
        /// An (optional) offset that is added to the displayed addresses.
        /// </summary>
        public int? Offset { get; }
        /// <summary>
        /// The command that is called to change to the next page.
        /// </summary>
        public RelayCommand CmdNextPage { get; }
        /// <summary>
        /// The command that is called to change to the prev page.
        /// </summary>
        public RelayCommand CmdPrevPage { get; }
        /// <summary>
        /// The data to display.
        /// </summary>
        private Memory<byte> Data { get; }
        /// <summary>
        /// The data to display on the current page.
        /// </summary>
        private Memory<byte> PageData { get; set; }
        /// <summary>
        /// Creates a new <see cref="BinDataViewModel"/>.
        /// </summary>
        /// <param name="data"> The data to display.</param>
        /// <param name="offset"> An optional address offset that is added to all addresses.</param>
        /// <param name="pageSize"> The page size. Defaults to 65536 bytes.</param>
        public BinDataViewModel(Memory<byte> data, int? offset = null, int pageSize = 65536)
        {
            Offset = offset;
            Data = data;
            PageSize = pageSize;

            // Page count rounds up, so a partial last page still counts: 70000 bytes at 65536 per
            // page gives 2 pages. Empty data gives 0 pages. A page size of 0 throws here.
            int numPages = Data.Length / PageSize;
            if (Data.Length % PageSize != 0)
            {
                numPages++;
            }
            NumPages = numPages;
            // Page starts at 0, so SetProperty may see no change and skip its callback; the
            // explicit UpdatePage call makes sure the strings are built.
            Page = 0;
            UpdatePage();

            // The commands are created after the first page is built, and their CanExecute reads
            // the current page each time.
            CmdNextPage = new RelayCommand(OnNextPage, () => CanNext, this);
            CmdPrevPage = new RelayCommand(OnPrevPage, () => CanPrev, this);            
        }
        /// <summary>
        /// The size of a page in bytes.
        /// </summary>
        public int PageSize { get; }
        /// <summary>
        /// The number of pages.
        /// </summary>
        public int NumPages { get; }
        /// <summary>
        /// The page number of the currently displayed page. Counting starts from 0.
        /// </summary>
        public int Page 
        { 
            get => _Page;
            private set 
            { 
                // UpdatePage runs as the change callback, so every page change rebuilds all three
                // text columns.
                SetProperty(ref _Page, value, UpdatePage);
            }
        }
        /// <summary>
        /// The displayed page number. Counting starts from 1.
        /// </summary>
        public int PageNumber{ get => Page + 1; }
        
        /// <summary>
        /// Whether there is a next page.
        /// </summary>
        public bool CanNext => Page < NumPages - 1;
        /// <summary>
        /// Whether there is a prev page.
        /// </summary>
        public bool CanPrev => Page > 0;

        /// <summary>
        /// The address of the first byte of the displayed page, ignoring
        /// the offset.
        /// </summary>
        public int PageAddr
        { 
            get => _PageAddr; 
            set => SetProperty(ref _PageAddr, value);
        }
        /// <summary>
        /// The size of the displayed data in bytes.
        /// </summary>
        public int Size => Data.Length;
        /// <summary>
        /// The address of each line.
        /// </summary>
        public string Addresses
        {
            get => _Addresses;
            private set => SetProperty(ref _Addresses, value);
        }
        /// <summary>
        /// The displayed bytes in hex format.
        /// </summary>
        public string HexData 
        { 
            get => _HexData;
            private set => SetProperty(ref _HexData, value);
        }
        /// <summary>
        /// The displayed bytes in ASCII format.
        /// </summary>
        public string StringData 
        { 
            get => _StringData; 
            private set => SetProperty(ref _StringData, value);
        }
        /// <summary>
        /// Updates the current page.
        /// </summary>
        [MemberNotNull(nameof(PageData))]
        private void UpdatePage()
        {
            OnPropertyChanged(nameof(PageNumber));
            // Page 2 at the default size gives PageAddr 131072, the offset of the first byte
            // relative to Data.
            PageAddr = PageSize * Page;
            int sliceEnd = PageAddr + PageSize;
            // The last page is clamped to the end of the data: with 70000 bytes, page 1 covers
            // 65536 to 69999, a length of 4464.
            if (sliceEnd > Data.Length)
            {
                sliceEnd = Data.Length;
            }
            PageData = Data.Slice(PageAddr, sliceEnd - PageAddr);

            CreateAddressesString();
            CreateHexString();
            CreateString();
        }
        /// <summary>
        /// Update the string representation of the addresses
        /// in <see cref="Addresses"/>.
        /// </summary>
        private void CreateAddressesString()
        {
            // No return follows this branch; with empty data the loop below adds no lines and sets
            // Addresses to empty again.
            if (PageData.Length == 0)
            {
                Addresses = string.Empty;
            }
            StringBuilder stringBuilder = new StringBuilder();
            // One address per 16-byte line, rounded up, matching the line breaks in the hex and
            // text columns.
            int numLines = PageData.Length / 16;
            if (PageData.Length % 16 != 0)
            {
                numLines++;
            }
            for (int i = 0; i < numLines; i++)
            {
                int memoryAddr = PageAddr + i * 16;
                if (!Offset.HasValue)
                {
                    // X04 sets a minimum of four digits; wider addresses just grow. The trailing
                    // space keeps this form about as wide as the offset form.
                    stringBuilder.AppendFormat("0x{0:X04} ", memoryAddr);
                }
                else
                {
                    // Shows the offset address first and the raw page address in brackets: offset
                    // 0x1000 with address 0x0010 prints "0x1010[0x0010]".
                    stringBuilder.AppendFormat("0x{0:X04}[0x{1:X04}]", memoryAddr + Offset.Value, memoryAddr);
                }
                stringBuilder.Append(Environment.NewLine);
            }
            Addresses = stringBuilder.ToString();
        }
        /// <summary>
        /// Update the string representation of the data
        /// in <see cref="HexData"/>.
        /// </summary>
        private void CreateHexString()
        {
            if (PageData.Length == 0)
            {
                HexData = string.Empty;
            }
            Span<byte> data = PageData.Span;
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {

                if (i != 0)
                {
                    // The 16-byte line and 4-byte group breaks must stay the same as in
                    // CreateString, so hex and text line up row by row.
                    if (i % 16 == 0)
                    {
                        // Each line consists of 16 bytes.
                        stringBuilder.Append(Environment.NewLine);
                    } else if (i % 4 == 0)
                    {
                        // Groups of 4 bytes are separated by an additional space.
                        stringBuilder.Append("  ");
                    }
                }

                stringBuilder.AppendFormat("{0:X2} ", data[i]);
            }
            HexData = stringBuilder.ToString();
        }
        /// <summary>
        /// Update the string representation of the data
        /// in <see cref="StringData"/>.
        /// </summary>
        private void CreateString()
        {
            if (PageData.Length == 0)
            {
                StringData = string.Empty;
            }
            // ASCII decoding maps every byte above 0x7F to '?', so such bytes get the same output
            // as '?' and then fail the filter below.
            string data = Encoding.ASCII.GetString(PageData.Span);
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (i != 0)
                {
                    if (i % 16 == 0)
                    {
                        stringBuilder.Append(Environment.NewLine);
                    } else if (i % 4 == 0)
                    {
                        stringBuilder.Append("  ");
                    }
                }

                char c = data[i];
                // Only ASCII letters, digits and symbol-class characters show as themselves;
                // control, whitespace and punctuation-class characters show as '.'.
                if (!char.IsAscii(c)
                    || char.IsControl(c)
                    || char.IsWhiteSpace(c)
                    || (!char.IsLetterOrDigit(c) && !char.IsSymbol(c))
                    )
                {
                    stringBuilder.Append('.');
                } else
                {
                    stringBuilder.Append(c);
                }
            }
            StringData = stringBuilder.ToString();
        }
        /// <summary>
        /// Called when the command for the prev page is executed.
        /// </summary>
        private void OnPrevPage()
        {
            // The guards repeat the CanExecute checks, so a direct call cannot move past either
            // end.
            if (!CanPrev)
            {
                return;
            }
            Page--;
        }
        /// <summary>
        /// Called when the command for the next page is executed.
        /// </summary>
        private void OnNextPage()
        {
            if (!CanNext)
            {
                return;
            }
            Page++;
        }
    }
}
