// Stand-in for the Unity engine: built-in components that hold settable state and record what was asked of them.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    /// <summary>Records the state asked for and the time it was updated by.</summary>
    public class Animator : Behaviour
    {
        public string lastPlayed;
        public float updatedTime;

        public void Play(string stateName)
        {
            lastPlayed = stateName;
        }

        public void Update(float deltaTime)
        {
            updatedTime += deltaTime;
        }
    }

    /// <summary>Records Play/Stop/Clear: isPlaying and the number of each call.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public int playCount;
        public int clearCount;

        public struct MinMaxGradient
        {
        }

        public void Play(bool withChildren = true)
        {
            isPlaying = true;
            playCount++;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Clear(bool withChildren = true)
        {
            clearCount++;
        }
    }

    public class TrailRenderer : Component
    {
        public int clearCount;

        public void Clear()
        {
            clearCount++;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Collider : Component
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public class Collision
    {
    }

    public class Collision2D
    {
    }
}
