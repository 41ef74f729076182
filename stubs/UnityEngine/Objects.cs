// Stand-in for Unity (the host): objects, the scene and the player that plays it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// This checks null only. Unity's version also gives false for a destroyed object, and
        /// Destroy here never marks one.
        /// </summary>
        public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null); }

        public static void Destroy(Object obj)
        {
            // This removes a GameObject at once and ignores every other object. Unity destroys
            // both kinds, after the current Update loop.
            if (obj is GameObject gameObject) { Player.scene.Remove(gameObject); }
        }
    }

    public class Transform
    {
        const double Deg = 180.0 / Math.PI;

        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        /// <summary>Rotation in degrees, applied about z, then x, then y, as Unity does.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = rotation;
                double x = Math.Asin(Math.Clamp(2.0 * (q.w * q.x - q.y * q.z), -1.0, 1.0));
                double y = Math.Atan2(2.0 * (q.x * q.z + q.w * q.y), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
                double z = Math.Atan2(2.0 * (q.x * q.y + q.w * q.z), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
            set
            {
                double cx = Math.Cos(value.x / Deg / 2), sx = Math.Sin(value.x / Deg / 2);
                double cy = Math.Cos(value.y / Deg / 2), sy = Math.Sin(value.y / Deg / 2);
                double cz = Math.Cos(value.z / Deg / 2), sz = Math.Sin(value.z / Deg / 2);
                rotation = new Quaternion((float)(sx * cy * cz + cx * sy * sz), (float)(cx * sy * cz - sx * cy * sz),
                                          (float)(cx * cy * sz - sx * sy * cz), (float)(cx * cy * cz + sx * sy * sz));
            }
        }

        static float Degrees(double radians)
        {
            double degrees = radians * Deg;
            return (float)(degrees < 0 ? degrees + 360.0 : degrees);
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform = new Transform();
        internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject() { Player.scene.Add(this); }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class MonoBehaviour : Object
    {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        /// <summary>Host side: the platform that the player runs on, this machine's unless set.</summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        /// <summary>Host side: whether the app asked to quit.</summary>
        public static bool quitRequested;

        public static void Quit() { quitRequested = true; }
    }

    /// <summary>
    /// Host side: the player's part, that Unity does. It keeps the scene's GameObjects and plays them each frame,
    /// until the frames are played or the app asks to quit: Start for the scripts not started yet, then Update, then OnGUI,
    /// then the user's answer to the permission dialogs shown.
    /// </summary>
    public static class Player
    {
        public static readonly List<GameObject> scene = new List<GameObject>();

        public static void Play(int frames)
        {
            for (int frame = 0; frame < frames && !Application.quitRequested; frame++)
            {
                foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
                foreach (MonoBehaviour behaviour in Behaviours()) { Send(behaviour, "Update"); }
                foreach (MonoBehaviour behaviour in Behaviours()) { Send(behaviour, "OnGUI"); }
                UnityEngine.Android.Permission.Answer();
            }
        }

        static MonoBehaviour[] Behaviours() { return scene.SelectMany(gameObject => gameObject.components).ToArray(); }

        static void Send(MonoBehaviour behaviour, string message)
        {
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }
}
