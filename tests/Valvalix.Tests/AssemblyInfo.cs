global using Assert = Xunit.Assert;
using Xunit;

// The engine stand-in keeps one scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
