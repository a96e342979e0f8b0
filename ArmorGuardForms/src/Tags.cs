namespace ArmorGuard
{
    /// <summary>
    /// The Tag of a folder node (type 0) or a file item (type 1). AllFiles tells it by the default
    /// ToString, so it keeps object's.
    /// </summary>
    public class TagFileFolder
    {
        public int Id;
        public string name;
        public string file_type;
        public string aRecord;
        public string reportURL;
        public string blockLength;
        public int blockLengthValue;
        public byte encryptionType;
        public int type;
    }

    /// <summary>The Tag of a contact group node (type 0) or a contact node (type 1).</summary>
    public class TagContact
    {
        public int Id;
        public string name;
        public string email;
        public string group_name;
        public int type;
    }
}
