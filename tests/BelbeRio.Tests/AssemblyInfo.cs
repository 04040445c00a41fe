using Xunit;

// The plug-in, the host stand-in and its view models keep static state (the active drawing, the palettes' lists).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
