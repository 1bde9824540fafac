/*
 * A single lazily created instance attaches itself as message collector to at most one protocol at
 * a time. While attached, it writes one line with the formatted header for each message sent or
 * received. Enabling detaches any previously logged protocol first, and both switches lock on the
 * instance.
 */
using System;

using DRAVANOR.Logging;

namespace DRAVANOR.SerialIf;

public class MessageLogger : IMessageCollector
{
    private static readonly Lazy<MessageLogger> _Instance = new Lazy<MessageLogger>(() => new MessageLogger());
    private static MessageLogger Instance => _Instance.Value;
    
    private SerialIfProtocol LoggedProto;

    public static void LogEnable(SerialIfProtocol proto)
    {
        lock (Instance)
        {
            // Clears the old protocol's collector so it stops reporting to this logger.
            if (Instance.LoggedProto != null)
            {
                Instance.LoggedProto.MessageCollector = null;
            }

            Instance.LoggedProto = proto;
            Instance.LoggedProto.MessageCollector = Instance;
        }
    }

    public static void LogDisable()
    {
        lock (Instance)
        {
            if (Instance.LoggedProto != null)
            {
                Instance.LoggedProto.MessageCollector = null;
                Instance.LoggedProto = null;   
            }
        }
    }

    public void Received(Message message)
    {
        Logger.WriteLine($"Received {message.FormatHeader()}");
    }

    public void Send(Message message)
    {
        Logger.WriteLine($"Send {message.FormatHeader()}");
    }
}
