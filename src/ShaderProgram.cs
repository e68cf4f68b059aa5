/*
 * Compiles a vertex shader and a fragment shader from files and links them into one program. It
 * exposes the program handle and setters for matrix uniforms. A failed compile or link throws with
 * the GL info log.
 */
using System;
using System.IO;
using OpenTK;
using OpenTK.Graphics.OpenGL4;

namespace OpenTK_tutorial
{
    /// <summary>
    /// A linked vertex and fragment shader. Matrices are uploaded transposed to match OpenTK's
    /// row-vector convention; the shaders multiply vec4(position, 1.0) * model * view * projection.
    /// </summary>
    internal class ShaderProgram
    {
        public int Handle;

        public ShaderProgram(string vertexPath, string fragmentPath)
        {
            int vertexShader = Compile(ShaderType.VertexShader, vertexPath);
            int fragmentShader = Compile(ShaderType.FragmentShader, fragmentPath);

            Handle = GL.CreateProgram();
            GL.AttachShader(Handle, vertexShader);
            GL.AttachShader(Handle, fragmentShader);
            GL.LinkProgram(Handle);

            GL.GetProgram(Handle, GetProgramParameterName.LinkStatus, out int status);
            if (status == 0)
                throw new Exception("Linking " + vertexPath + " and " + fragmentPath + " failed: " + GL.GetProgramInfoLog(Handle));

            // Deleting after the link only flags the shaders. They stay alive while attached, and
            // the linked program keeps working.
            GL.DeleteShader(vertexShader);
            GL.DeleteShader(fragmentShader);
        }

        private static int Compile(ShaderType type, string path)
        {
            int shader = GL.CreateShader(type);
            GL.ShaderSource(shader, File.ReadAllText(path));
            GL.CompileShader(shader);

            GL.GetShader(shader, ShaderParameter.CompileStatus, out int status);
            // A compile failure throws before CreateProgram runs, so no program is made.
            if (status == 0)
                throw new Exception("Compiling " + path + " failed: " + GL.GetShaderInfoLog(shader));
            return shader;
        }

        public void Use()
        {
            GL.UseProgram(Handle);
        }

        // Sets a uniform of the current program; call Use() first.
        public void SetMatrix4(string name, Matrix4 matrix)
        {
            // The location is looked up by name on every call. A name the linked program lacks
            // gives -1, which GL ignores without raising an error.
            GL.UniformMatrix4(GL.GetUniformLocation(Handle, name), true, ref matrix);
        }

        public void SetModel(Matrix4 model)
        {
            SetMatrix4("model", model);
        }
    }
}
