// Stand-in for Unity's Behaviour, MonoBehaviour (coroutines, yield instructions), Camera, and the assets the scripts
// hold (Sprite, Texture2D, Animation): their documented state; the player loop in Player.cs drives the messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_Enabled = true;
        [NonSerialized] internal bool awoken, onEnabled, started;

        // Enabling or disabling an active behaviour sends OnEnable / OnDisable.
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (go == null || !go.live || !awoken) return;
                if (value) Player.Activate(this); else Player.Deactivate(this);
            }
        }
        // True from just before OnEnable until just before OnDisable.
        public bool isActiveAndEnabled => onEnabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingFor;
        internal int yieldFrame;
        internal float resumeTime;
    }

    // Suspends a coroutine while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    // A camera at its transform's position looking along +z, without rotation.
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get { foreach (var c in Player.SceneComponents()) if (c is Camera cam && cam.isActiveAndEnabled && cam.tag == "MainCamera") return cam; return null; }
        }

        // Pixels from the bottom-left corner; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var d = position - transform.position;
            float focal = pixelHeight * 0.5f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector3(pixelWidth * 0.5f + d.x * focal / d.z, pixelHeight * 0.5f + d.y * focal / d.z, d.z);
        }
    }

    public class Texture2D : Object { }

    // A blank placeholder: nothing is drawn.
    public sealed class Sprite : Object { }

    public sealed class AnimationClip : Object { }

    public sealed class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
    }

    // Enumerating an Animation yields its states.
    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        public IEnumerator GetEnumerator() => states.GetEnumerator();
    }
}
