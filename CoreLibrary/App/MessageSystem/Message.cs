/*
 * Message passed through the message hub: a fixed type plus a mutable parameter map keyed by
 * MessageParamKey. The constructor is private, so instances come only from Message.Builder.Start
 * followed by Build. Build returns the same instance the builder filled, so AddParam on either
 * object still changes it afterwards.
 */
using System.Collections.Generic;

namespace CoreLibrary.App.MessageSystem
{
    public class Message
    {
        readonly Dictionary<MessageParamKey, object> _params;
        readonly MessageType _type;

        Message(MessageType type)
        {
            _params = new Dictionary<MessageParamKey, object>();
            _type = type;
        }

        #region Interface methods

        /// <summary>
        /// Overwrites any existing value for the key. Receivers can also use this to write a reply
        /// back into the message.
        /// </summary>
        public void AddParam(MessageParamKey key, object param)
        {
            _params[key] = param;
        }

        public bool CheckParam(MessageParamKey key)
        {
            return _params.ContainsKey(key);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an absent key; use CheckParam when a key may be missing.
        /// </summary>
        public object Get(MessageParamKey key)
        {
            return _params[key];
        }

        public MessageType MessageType
        {
            get { return _type; }
        }
        #endregion


        public class Builder
        {
            readonly Message _message;

            Builder(MessageType type)
            {
                _message = new Message(type);
            }

            public static Builder Start(MessageType type)
            {
                return new Builder(type);
            }

            public Builder AddParam(MessageParamKey key, object param)
            {
                _message.AddParam(key, param);
                return this;
            }

            public Message Build()
            {
                return _message;
            }
        }
    }
}
