// Stand-in for the vendor SDK namespace PowersoftSDK.Network.EventArguments, which can't be had: only the members this project calls.
using System;
using PowersoftSDK.Network.Abstraction;

namespace PowersoftSDK.Network.EventArguments;

public class LinkManagerEventArgs : EventArgs
{
    public LinkManagerEventArgs(LinkManager manager) { Manager = manager; }
    public LinkManager Manager { get; }
}

public class LinkManagerAddedEventArgs : LinkManagerEventArgs { public LinkManagerAddedEventArgs(LinkManager manager) : base(manager) { } }
public class LinkManagerRemovedEventArgs : LinkManagerEventArgs { public LinkManagerRemovedEventArgs(LinkManager manager) : base(manager) { } }
public class LinkManagerStartedEventArgs : LinkManagerEventArgs { public LinkManagerStartedEventArgs(LinkManager manager) : base(manager) { } }
public class LinkManagerStoppedEventArgs : LinkManagerEventArgs { public LinkManagerStoppedEventArgs(LinkManager manager) : base(manager) { } }

public class RemoteEntityEventArgs : EventArgs
{
    public RemoteEntityEventArgs(RemoteEntity entity) { Entity = entity; }
    public RemoteEntity Entity { get; }
}

public class RemoteEntityFoundEventArgs : RemoteEntityEventArgs { public RemoteEntityFoundEventArgs(RemoteEntity entity) : base(entity) { } }
public class RemoteEntityRemovedEventArgs : RemoteEntityEventArgs { public RemoteEntityRemovedEventArgs(RemoteEntity entity) : base(entity) { } }
public class RemoteEntityConnectedEventArgs : RemoteEntityEventArgs { public RemoteEntityConnectedEventArgs(RemoteEntity entity) : base(entity) { } }
public class RemoteEntityDisconnectedEventArgs : RemoteEntityEventArgs { public RemoteEntityDisconnectedEventArgs(RemoteEntity entity) : base(entity) { } }

public class LinkDataEventArgs : EventArgs
{
    public LinkDataEventArgs(LinkManager link, byte[] data) { Link = link; Data = data; }
    public LinkManager Link { get; }
    public byte[] Data { get; }
}

public class ReceiveBufferFlushedEventArgs : LinkDataEventArgs { public ReceiveBufferFlushedEventArgs(LinkManager link, byte[] data) : base(link, data) { } }
public class UntraslatableMessageReceivedEventArgs : LinkDataEventArgs { public UntraslatableMessageReceivedEventArgs(LinkManager link, byte[] data) : base(link, data) { } }

public class InvalidMessageReceivedEventArgs : LinkDataEventArgs
{
    public InvalidMessageReceivedEventArgs(LinkManager link, Message message, byte[] data, int offset, int count) : base(link, data) { Message = message; Offset = offset; Count = count; }
    public Message Message { get; }
    public int Offset { get; }
    public int Count { get; }
}

public class LinkMessageEventArgs : EventArgs
{
    public LinkMessageEventArgs(LinkManager link, RemoteEntity entity, Message message) { Link = link; Entity = entity; Message = message; }
    public LinkManager Link { get; }
    public RemoteEntity Entity { get; }
    public Message Message { get; }
}

public class IncomingMessageReceivedEventArgs : LinkMessageEventArgs { public IncomingMessageReceivedEventArgs(LinkManager link, RemoteEntity entity, Message message) : base(link, entity, message) { } }
public class OutgoingMessageSentEventArgs : LinkMessageEventArgs { public OutgoingMessageSentEventArgs(LinkManager link, RemoteEntity entity, Message message) : base(link, entity, message) { } }
public class OutgoingMessageSendFailedEventArgs : LinkMessageEventArgs { public OutgoingMessageSendFailedEventArgs(LinkManager link, RemoteEntity entity, Message message) : base(link, entity, message) { } }
public class MessageDiscardedEventArgs : LinkMessageEventArgs { public MessageDiscardedEventArgs(LinkManager link, Message message) : base(link, null, message) { } }

public class MessageIgnoredEventArgs : LinkMessageEventArgs
{
    public MessageIgnoredEventArgs(LinkManager link, RemoteEntity entity, Message message, string reason) : base(link, entity, message) { Reason = reason; }
    public string Reason { get; }
}

public class RequestMessageFailedEventArgs : EventArgs
{
    public RequestMessageFailedEventArgs(LinkManager link, RemoteEntity entity, Message request) { Link = link; Entity = entity; Request = request; }
    public LinkManager Link { get; }
    public RemoteEntity Entity { get; }
    public Message Request { get; }
}

public class RequestMessageTimedOutEventArgs : RequestMessageFailedEventArgs
{
    public RequestMessageTimedOutEventArgs(LinkManager link, RemoteEntity entity, Message request, int availableRetries, int priority) : base(link, entity, request) { AvailableRetries = availableRetries; Priority = priority; }
    public int AvailableRetries { get; }
    public int Priority { get; }
}

public class OperationInvokedEventArgs : EventArgs
{
    public OperationInvokedEventArgs(Operation operation)
    {
        Operation = operation;
    }

    public Operation Operation { get; }
}

public class DataSentEventArgs : LinkDataEventArgs { public DataSentEventArgs(LinkManager link, byte[] data) : base(link, data) { } }
