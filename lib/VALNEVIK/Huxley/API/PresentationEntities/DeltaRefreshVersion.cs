namespace VALNEVIK.Huxley.API.PresentationEntities
{
    /// <summary>What a list already holds (highest change counter, row count, highest line id); all 0 asks for a full load.</summary>
    public class DeltaRefreshVersion
    {
        public DeltaRefreshVersion(ulong maxVersion, int rowCount, int maxRecordId)
        {
            MaxVersion = maxVersion;
            RowCount = rowCount;
            MaxRecordId = maxRecordId;
        }

        public ulong MaxVersion { get; }
        public int RowCount { get; }
        public int MaxRecordId { get; }
        public bool IsFullLoad => MaxVersion == 0 && RowCount == 0 && MaxRecordId == 0;
    }
}
