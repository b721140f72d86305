/*
 * Routes messages to receivers, keyed by each receiver's runtime type, through one process-wide
 * instance reached via Open. When a target type has no receiver, SendMessage can hold the message
 * in a per-type memory list. RegisterReceiver can later replay that list and clear it once the
 * type registers. Every public method takes the same lock, so registration, delivery and list
 * changes never interleave, and ProcessMessage runs while that lock is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.App.Logging;

namespace CoreLibrary.App.MessageSystem
{
    public class MessageHub
    {
        private static readonly MessageHub _instance = new MessageHub();

        /// <summary>
        /// Holds one receiver per concrete type; registering another instance of the same type
        /// replaces the earlier one.
        /// </summary>
        private readonly Dictionary<Type, IMessageReceiver> _receivers =
            new Dictionary<Type, IMessageReceiver>();

        /// <summary>
        /// Messages held for receiver types that had no registered receiver when they were sent, in
        /// arrival order.
        /// </summary>
        private readonly Dictionary<Type, List<Message>> _messagesPerReceiver =
            new Dictionary<Type, List<Message>>();

        private readonly object _lock = new object();

        private MessageHub()
        {
        }

        public static MessageHub Open => _instance;

        public void SendMessage(Message message, MessageDeliverFailAction failActions,
            params Type[] receivers)
        {
            lock (_lock)
            {
                // Each target type is handled on its own. A registered type gets the message at
                // once, an unregistered one keeps it only under SaveOnMemory, and otherwise the
                // message is dropped for that type.
                foreach (var receiverType in receivers)
                    if (_receivers.ContainsKey(receiverType))
                    {
                        _receivers[receiverType].ProcessMessage(message);
                    }
                    else if (failActions == MessageDeliverFailAction.SaveOnMemory)
                    {
                        List<Message> messages = null;
                        if (!_messagesPerReceiver.TryGetValue(receiverType, out messages))
                        {
                            messages = new List<Message>();
                            _messagesPerReceiver[receiverType] = messages;
                        }

                        // Keeps at most one stored message per MessageType. If two messages of
                        // type X are sent to an absent receiver, only the first is kept for
                        // replay.
                        if (!messages.Any(m => m.MessageType == message.MessageType)) messages.Add(message);
                    }
            }
        }

        public void DeleteMemoryMessage(MessageType type, params Type[] receivers)
        {
            lock (_lock)
            {
                foreach (var receiverType in receivers)
                {
                    List<Message> messages = null;
                    if (_messagesPerReceiver.TryGetValue(receiverType, out messages))
                        messages.RemoveAll(m => m.MessageType == type);
                }
            }
        }

        public void RegisterReceiver(IMessageReceiver receiver, bool receiveOnMemory = false)
        {
            lock (_lock)
            {
                var type = receiver.GetType();

                _receivers[type] = receiver;

                CoreLibrary.App.Logging.ConsoleLogger.LifeCycle(receiver, "Register Hub");

                // Replays stored messages in the order they were saved, then empties the list.
                // Without receiveOnMemory, they stay stored for a later registration.
                if (receiveOnMemory)
                {
                    List<Message> messages = null;
                    if (!_messagesPerReceiver.TryGetValue(type, out messages))
                    {
                        messages = new List<Message>();
                        _messagesPerReceiver[type] = messages;
                    }

                    foreach (var message in messages) receiver.ProcessMessage(message);
                    messages.Clear();
                }
            }
        }

        public void UnregisterReceiver(IMessageReceiver receiver, bool clearOnMemory = false)
        {
            lock (_lock)
            {
                // Removes by runtime type, so whichever instance is registered under that type is
                // removed, not only the one passed in.
                _receivers.Remove(receiver.GetType());

                CoreLibrary.App.Logging.ConsoleLogger.LifeCycle(receiver, "Unregister Hub");

                if (clearOnMemory)
                {
                    List<Message> messages = null;
                    if (_messagesPerReceiver.TryGetValue(receiver.GetType(), out messages)) messages.Clear();
                }
            }
        }

        public void ClearAll()
        {
            lock (_lock)
            {
                _receivers.Clear();
                _messagesPerReceiver.Clear();
            }
        }
    }
}
