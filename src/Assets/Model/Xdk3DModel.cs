namespace Assets.Model
{
    /// <summary>
    /// The 3D model view of the board: Name is the scene object that holds its gauges.
    /// </summary>
    public class Xdk3DModel
    {
        public Xdk3DModel(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
