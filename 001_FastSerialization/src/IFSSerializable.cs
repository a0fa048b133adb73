namespace FastSerialization
{
    /// <summary>
    /// Implemented by types that can be written to and read from a SMAP.
    /// </summary>
    public interface IFSSerializable
    {
        /// <summary>
        /// Writes this object's fields into the given map; the map's name is normally set by the
        /// caller or by the implementation itself.
        /// </summary>
        void OnSerialize(SMAP map);

        void OnDeserialize(SMAP map);
    }
}
