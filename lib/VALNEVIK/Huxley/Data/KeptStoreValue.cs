namespace VALNEVIK.Huxley.Data
{
    /// <summary>A value of the session store that the company file keeps (an id, such as the bank feeds' account last chosen), under its key's name.</summary>
    public class KeptStoreValue
    {
        public string Key { get; set; }
        public int Value { get; set; }
    }
}
