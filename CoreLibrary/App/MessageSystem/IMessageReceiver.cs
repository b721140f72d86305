/*
 * Contract for a component that handles a Message delivered through the app's message system.
 */
namespace CoreLibrary.App.MessageSystem
{
	public interface IMessageReceiver
	{
		void ProcessMessage(Message message);
	}
}
