/*
 * Builds a cube of side 0.2 centered on the origin from eight shared corners and 36 indices
 * (twelve triangles), then places it with the given translation, rotation and uniform scale.
 */
using OpenTK.Graphics.OpenGL4;
using OpenTK;

namespace OpenTK_tutorial
{
    internal class Cube : GameObject
    {
        public Cube(Vector3 translation, Vector3 rotation, float scale)
        {
            // Six floats per vertex, in the layout GameObject.Initialize sets up; the normals
            // point only along plus or minus Z, so the side, top and bottom faces reuse the front
            // or back normal of their corners.
            vertices = new float[]{
                // Position         Normal
                -0.1f, -0.1f,  0.1f, 0.0f, 0.0f, 1.0f, // 0
                0.1f, -0.1f,  0.1f,  0.0f, 0.0f, 1.0f, // 1 
                -0.1f,  0.1f,  0.1f, 0.0f, 0.0f, 1.0f, // 2
                0.1f,  0.1f,  0.1f,  0.0f, 0.0f, 1.0f, // 3
                -0.1f, -0.1f, -0.1f, 0.0f, 0.0f, -1.0f,// 4
                0.1f, -0.1f, -0.1f,  0.0f, 0.0f, -1.0f,// 5
                -0.1f,  0.1f, -0.1f, 0.0f, 0.0f, -1.0f,// 6
                0.1f,  0.1f, -0.1f,  0.0f, 0.0f, -1.0f,// 7
            };

            indices = new uint[] {
                0, 1, 2, 1, 3, 2, // front
                4, 5, 6, 5, 6, 7, // back
                1, 5, 3, 5, 3, 7, // right
                0, 4, 2, 4, 2, 6, // left
                2, 3, 6, 3, 6, 7, // up
                0, 1, 4, 1, 4, 5  // down
            };

            this.translation = translation;
            this.rotation = rotation;
            this.scale = new Vector3(scale);
            // Only builds the model matrix; Initialize must still run on a GL context to upload
            // the buffers.
            CreateModelMatrix();
        }
    }
}
