// The programs share process-wide singletons, a working directory and the stand-ins' folders.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
