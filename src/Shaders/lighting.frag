#version 330 core
in vec3 color;
in vec3 normal;

out vec4 FragColor;

void main()
{
    vec3 lightDirection = normalize(vec3(0.3, 0.5, 1.0));
    float diffuse = max(dot(normalize(normal), lightDirection), 0.0);
    FragColor = vec4(color * (0.3 + 0.7 * diffuse), 1.0);
}
