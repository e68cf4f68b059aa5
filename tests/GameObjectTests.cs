/*
 * Checks that a 90-degree Y rotation moves a cube placed at x = 1 to z = -1. The cube orbits the
 * origin rather than spinning in place.
 */
using OpenTK;
using OpenTK_tutorial;
using Xunit;

public class GameObjectTests
{
    [Fact]
    public void SetRotationOrbitsTheOrigin()
    {
        Cube cube = new Cube(new Vector3(1, 0, 0), Vector3.Zero, 1);

        cube.SetRotation(new Vector3(0, 90, 0));

        Vector4 centre = Vector4.Transform(new Vector4(0, 0, 0, 1), cube.model);
        Assert.Equal(0, centre.X, 4);
        Assert.Equal(-1, centre.Z, 4);
    }
}
