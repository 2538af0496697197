/*
 * Something that runs to an integer exit code and can be terminated with one.
 */
using System;

namespace DradeLio
{
	public interface IRunner : IDisposable
	{
		int Run();

		void Terminate(int exitCode);
	}
}
