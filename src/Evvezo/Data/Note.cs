namespace Evvezo.Data
{
    /// <summary>A note chosen for a difficulty; Multi when several notes sound together.</summary>
    public class Note
    {
        public float time;
        public int key;
        public double duration;
        public int count = 1;
        public NoteDataType type = NoteDataType.Single;
    }
}
