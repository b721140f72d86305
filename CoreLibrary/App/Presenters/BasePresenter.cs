/*
 * Abstract base for presenters that receive hub messages. Subclasses implement ProcessMessage.
 * RegisterMessageSystem and UnregisterMessageSystem attach this presenter to MessageHub.Open and
 * detach it, passing their flag through unchanged.
 */
using CoreLibrary.App.MessageSystem;

namespace CoreLibrary.App.Presenters
{
    public abstract class BasePresenter : IMessageReceiver
    {
        public BasePresenter()
        {
        }

        public void RegisterMessageSystem(bool receiveOnMemory)
        {
            MessageHub.Open.RegisterReceiver(this, receiveOnMemory);
        }

        public void UnregisterMessageSystem(bool clearOnMemory)
        {
            MessageHub.Open.UnregisterReceiver(this, clearOnMemory);
        }

        public abstract void InitializePresenter();
        public abstract void ProcessMessage(Message param);
    }
}
