using Xunit;

// The Unity stand-in has one scene and one clock per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
