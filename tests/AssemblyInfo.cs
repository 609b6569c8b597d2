using Xunit;

// TorlatixDBSetting などの単一インスタンスを共有するため、並列に実行しない。
[assembly: CollectionBehavior(DisableTestParallelization = true)]
