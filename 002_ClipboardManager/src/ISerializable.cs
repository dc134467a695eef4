namespace ClipboardManager
{
    /// <summary>
    /// Implemented by objects that support serialization and deserialization
    /// </summary>
    public interface ISerializable
    {
        /// <summary>
        /// Serializes an objects state
        /// </summary>
        void Serialize();

        /// <summary>
        /// DeSerializes an objects state
        /// </summary>
        void DeSerialize();
    }
}
