using Xunit;

// The framework keeps process-wide state (ServiceLocator, Framework, LogSystem, the engine host), so
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
