using System;
using System.Diagnostics.CodeAnalysis;

using DRAVANOR.GUI;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// View model for <see cref="SerialIf.Message"/>.
    /// </summary>
    public sealed class MessageViewModel
        : ViewModelBase
    {
        public MessageViewModel(Message message)
        {
            Message = message;
            _Update();
        }

        /// <summary>
        /// The <see cref="SerialIf.Message"/> to be displayed.
        /// </summary>
        public Message Message { get; }

        /// <inheritdoc cref="SerialIf.Message.RequestID"/>
        public byte RequestID => Message.RequestID;

        /// <inheritdoc cref="SerialIf.Message.Cmd"/>
        public byte Cmd => Message.Cmd;

        /// <inheritdoc cref="SerialIf.Message.SubCmd"/>
        public byte SubCmd => Message.SubCmd;

        /// <inheritdoc cref="SerialIf.Message.Param"/>
        public ushort Param => Message.Param;

        /// <inheritdoc cref="SerialIf.Message.ErrorCode"/>
        public uint ErrorCode => Message.ErrorCode;

        /// <inheritdoc cref="SerialIf.Message.CmdCode"/>
        public uint CmdCode => Message.CmdCode;

        /// <inheritdoc cref="SerialIf.Message.IsError"/>
        public bool IsError => Message.IsError;

        /// <inheritdoc cref="SerialIf.Message.Flags"/>
        public byte Flags => Message.Flags;

        /// <inheritdoc cref="SerialIf.Message.CRC"/>
        public uint CRC => Message.CRC;

        /// <inheritdoc cref="SerialIf.Message.SizePayload"/>
        public ushort SizePayload => Message.SizePayload;

        /// <inheritdoc cref="SerialIf.Message.Payload"/>
        public ReadOnlySpan<byte> Payload => Message.Payload;

        /// <summary>
        /// <c>true,</c> if the <see cref="Message"/> has a payload.
        /// </summary>
        [MemberNotNullWhen(true, nameof(PayloadVM))]
        public bool HasPayload => SizePayload > 0;

        /// <summary>
        /// The corresponding <see cref="BinDataViewModel"/>.
        /// </summary>
        public BinDataViewModel MessageDataVM { get; private set; }

        public BinDataViewModel PayloadVM { get; private set; }

        [MemberNotNull(nameof(MessageDataVM))]
        private void _Update()
        {
            // The whole-message view is rebuilt on every update because the underlying message
            // data may have changed.
            MessageDataVM = new BinDataViewModel(Message.DataMemory);

            // A payload view model exists only when SizePayload is above zero; otherwise it is
            // null, matching HasPayload.
            if (HasPayload)
            {
                PayloadVM = new BinDataViewModel(Message.PayloadMemory);
                return;
            }

            PayloadVM = null;
        }

        /// <summary>
        /// Updates all properties because the underlying <see cref="Message"/>
        /// has changed. The events for all property changes are triggered.
        /// </summary>
        [MemberNotNull(nameof(MessageDataVM))]
        public void Update()
        {
            _Update();
            // All properties are announced because each pass-through property reads the changed
            // message directly.
            OnPropertiesChanged();
        }
    }
}
