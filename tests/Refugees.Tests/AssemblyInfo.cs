using Xunit;

// The game keeps its state in statics (session, highway, message system), as the engine's one process does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
