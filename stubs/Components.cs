// Stand-in for UnityEngine's engine components and assets. Nothing is drawn, heard or simulated:
// each keeps the values the scripts set, a sound prints when it plays.
using System;

namespace UnityEngine
{
    public sealed class Camera : Component
    {
        static Camera _main;

        public Camera() => _main = this;

        public static Camera main => _main;
        public float fieldOfView { get; set; } = 60;

        // A ray from the camera through a screen pixel (origin bottom left), by the vertical field of view.
        public Ray ScreenPointToRay(Vector3 position)
        {
            var tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            var view = new Vector3((2 * position.x / Screen.width - 1) * tan * Screen.width / Screen.height, (2 * position.y / Screen.height - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * view);
        }
    }

    public sealed class AudioSource : Component
    {
        float _volume = 1;

        public AudioClip clip { get; set; }
        public float volume { get => _volume; set => _volume = Math.Clamp(value, 0, 1); }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"play {name} {clip?.name}");
        }

        public void Stop() => isPlaying = false;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public sealed class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public sealed class Material : Object
    {
        public Material(string name) => this.name = name;

        public Color color { get; set; } = Color.white;
    }

    public sealed class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }

        // A force over one frame of unit mass; nothing moves the body by it.
        public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;
    }

    public class Collider : Component { }

    public sealed class Collision
    {
        public Collision(GameObject gameObject) => this.gameObject = gameObject;

        public GameObject gameObject { get; }
    }

    public sealed class Light : Component
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }
}
