/*
 * Wraps a MeshX built from a mesh path and a texture path. Setup goes to its Init, and drawing
 * goes to its Render after the sampler uniforms and the model matrix are set.
 */
using OpenTK.Graphics.OpenGL4;
using OpenTK;

namespace OpenTK_tutorial
{
    internal class MeshObject: GameObject
    {
        private MeshX mesh;
         
        public MeshObject(float scale, string meshPath, string texturePath)
        {
            this.scale = new Vector3(scale);

            mesh = new MeshX(meshPath, texturePath);

            // The model matrix is built here directly: scale, then a fixed 90 degree turn about Z.
            // Translation and rotation stay zero, so a later SetRotation rebuilds the matrix
            // without that turn.
            model = Matrix4.CreateScale(scale, scale, scale);
            model *= Matrix4.CreateRotationZ(MathHelper.DegreesToRadians(90f));
        }

        public override void Initialize()
        {
            mesh.Init();
        }

        public override void Draw(ShaderProgram shader)
        {
            // tell opengl for each sampler to which texture unit it belongs to (only has to be done once)
            //-----------------------------------------------------------------------------------------------
            int sampler = GL.GetUniformLocation(shader.Handle, "texture0");
            // Uniform1 sets the value on the program currently in use, so the shader must be
            // active before Draw; texture0 reads unit 0 and texture1 reads unit 1.
            GL.Uniform1(sampler, 0);
            sampler = GL.GetUniformLocation(shader.Handle, "texture1");
            GL.Uniform1(sampler, 1);

            shader.SetModel(model);

            mesh.Render();
        }
    }
}
