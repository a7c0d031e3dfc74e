// Stand-in for Unity's sprites, animation, assets and sound: no renderer and no sound device. A
// renderer holds what it would draw, an animator the state it plays, Resources the assets the host
// registers, and a played sound is a line "[sound] NAME".
using System;
using System.Linq;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Material material { get; set; }
        public Color color { get; set; } = Color.white;
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        int state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName)
        {
            state = StringToHash(stateName);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            Play(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { shortNameHash = state };
        }

        public static int StringToHash(string name)
        {
            return name.GetHashCode();
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return LoadAll<T>(path).FirstOrDefault();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Engine.assets.TryGetValue(path, out var found) ? found.OfType<T>().ToArray() : new T[0];
        }
    }

    public class AudioSource : Behaviour
    {
        public void Play()
        {
            Console.WriteLine("[sound] " + name);
        }
    }
}
