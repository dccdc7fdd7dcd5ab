// The bird gym scene, built in code.
public partial class GymScene
{
    public const string Name = "BirdGym";

    public void Build()
    {
    }
}
