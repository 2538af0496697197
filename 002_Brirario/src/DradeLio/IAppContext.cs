/*
 * Callbacks the framework makes when the app starts up and when it shuts down.
 */
namespace DradeLio
{
	public interface IAppContext
	{
		void OnStartup();

		void OnShutdown();
	}
}
