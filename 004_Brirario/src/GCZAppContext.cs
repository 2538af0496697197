/*
 * Supplies the IAppContext startup and shutdown hooks, both of which do nothing.
 */
using DradeLio;

public class GCZAppContext : IAppContext 
{
	void IAppContext.OnStartup()
	{
	}

	void IAppContext.OnShutdown()
	{
	}
}
