using System.Windows;

namespace DRAVANOR.GUI
{
    public static class MessageBoxHelper
    {
        /// <summary>
        /// The message box icon of a message kind.
        /// </summary>
        public static MessageBoxImage GetMessageBoxImage(MessageType type)
        {
            return type switch
            {
                MessageType.Error => MessageBoxImage.Error,
                MessageType.Warning => MessageBoxImage.Warning,
                _ => MessageBoxImage.Information,
            };
        }
    }
}
