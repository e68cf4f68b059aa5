#version 330 core
layout (location = 0) in vec3 aPosition;
layout (location = 1) in vec3 aColor;
layout (location = 2) in vec3 aNormal;
layout (location = 3) in vec2 aTexCoord;

uniform mat4 model;
uniform mat4 view;
uniform mat4 projection;

out vec3 color;
out vec3 normal;
out vec2 texCoord;

void main()
{
    // Row vectors, as OpenTK's matrices are built.
    gl_Position = vec4(aPosition, 1.0) * model * view * projection;
    color = aColor;
    normal = aNormal * mat3(model);
    texCoord = aTexCoord;
}
