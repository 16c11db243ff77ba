using Xunit;

// The tests share static state (singletons, the engine stand-in's frame loop), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
