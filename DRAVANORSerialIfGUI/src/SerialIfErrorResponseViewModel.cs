using System.Diagnostics.CodeAnalysis;
using DRAVANOR.GUI;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// View model for <see cref="SerialIfErrorResponse"/>.
    /// </summary>
    public sealed class SerialIfErrorResponseViewModel
        : ViewModelBase
    {
        /// <summary>
        /// The <see cref="SerialIfErrorResponse"/> to be displayed.
        /// </summary>
        public SerialIfErrorResponse Response { get; }

        /// <summary>
        /// The protocol error code carried by the response.
        /// </summary>
        public SerialIfError SerialIfError => Response.Error;

        /// <inheritdoc cref="SerialIfResponse.HasMessage"/>
        [MemberNotNullWhen(true, nameof(Message), nameof(MessageVM))]
        public bool HasMessage => Response.HasMessage;

        /// <inheritdoc cref="SerialIfResponse.Message"/>
        public Message Message => Response.Message;

        /// <summary>
        /// The corresponding <see cref="MessageViewModel"/>.
        /// </summary>
        public MessageViewModel MessageVM { get; }

        /// <summary>
        /// The error message for <see cref="SerialIfError"/>, obtained
        /// through <see cref="Errors"/>.
        /// </summary>
        public DRAVANOR.IString Error => Errors.GetErrorMessage(SerialIfError);

        /// <summary>
        /// messageVM lets callers reuse an existing view model for the same message; it is expected
        /// to be null when the response has no message.
        /// </summary>
        public SerialIfErrorResponseViewModel(SerialIfErrorResponse serialIfError,
                                              MessageViewModel messageVM) 
        {
            Response = serialIfError;
            MessageVM = messageVM;
        }

        /// <summary>
        /// A message view model is built only when the response has a message, so MessageVM is null
        /// exactly when HasMessage is false.
        /// </summary>
        public SerialIfErrorResponseViewModel(SerialIfErrorResponse serialIfError)
            : this(serialIfError,
                   serialIfError.HasMessage ? new MessageViewModel(serialIfError.Message) : null) 
        { }
    }
}
