using Xunit;

// The language, the registry settings and the OPC server stand-in are shared by the whole
// process, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
