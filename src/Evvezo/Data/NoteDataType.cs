namespace Evvezo.Data
{
    /// <summary>
    /// Type of a generated note: a single note or one of several at the same time.
    /// </summary>
    public enum NoteDataType
    {
        Single = 0,
        Multi = 1,
    }
}
