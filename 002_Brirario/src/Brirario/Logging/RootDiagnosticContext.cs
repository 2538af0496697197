/*
 * Root context: its empty base name registers it under "root", while Name reports
 * Framework.ProductName.
 */
using DradeLio;

namespace Brirario.Logging
{


	internal class RootDiagnosticContext : DiagnosticContext
	{
		public override string Name { get { return Framework.ProductName; } }

		public RootDiagnosticContext() : base( string.Empty ) { }
	}
}
