// Stand-in for UnityEngine's engine services and plain components: Time (fixed steps driven by
// StandIn.World), Input (a keyboard the host presses), Debug, Physics (queries against
// StandIn.World's ground plane and bodies), renderers, colliders, Rigidbody, Animator, Material,
// Sprite. No rendering, no physics simulation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This step is fixed at 1/60 s and cannot be set. Unity's fixedDeltaTime defaults to 0.02
        /// s and can be set. deltaTime always equals this step here, whereas in Unity it does so
        /// only inside FixedUpdate.
        /// </summary>
        public static float fixedDeltaTime => 1f / 60f;
        public static float deltaTime => fixedDeltaTime;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        // Keys pressed by the host for the next frame only, as GetKeyDown is true for one frame.
        internal static readonly HashSet<KeyCode> pressedThisFrame = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => pressedThisFrame.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => StandIn.World.Log("log " + message);
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
            => OverlapSphere(position, radius, layerMask, QueryTriggerInteraction.UseGlobal);
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
            => StandIn.World.Colliders().Where(c => c.DistanceTo(position) <= radius).ToArray();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
            => StandIn.World.Raycast(ray, maxDistance, null, out hitInfo);
    }

    public class Material : Object { }
    public class Sprite : Object { }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { public Material trailMaterial { get; set; } }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        internal virtual float DistanceTo(Vector3 point) => Vector3.Distance(transform.position, point);
    }
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override float DistanceTo(Vector3 point) => Mathf.Max(0f, Vector3.Distance(transform.position, point) - radius);
    }
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; } = new Vector3(0, 1, 0);
        internal override float DistanceTo(Vector3 point)
        {
            var c = transform.position + center;
            float half = Mathf.Max(0f, height / 2 - radius);
            float y = Mathf.Clamp(point.y, c.y - half, c.y + half);
            return Mathf.Max(0f, Vector3.Distance(new Vector3(c.x, y, c.z), point) - radius);
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetBool(string name, bool value) => bools[name] = value;
        internal IEnumerable<KeyValuePair<string, bool>> Bools => bools;
        /// <summary>
        /// Every layer name gives index 0, whereas Unity gives -1 for a name it does not know.
        /// SetLayerWeight and Play below do nothing.
        /// </summary>
        public int GetLayerIndex(string layerName) => 0;
        public void SetLayerWeight(int layerIndex, float weight) { }
        /// <summary>
        /// This uses string.GetHashCode, not Unity's own hash function, so the values do not match
        /// Unity's.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { }
        internal override Component ShallowCopy() => CopyInto(new Animator());
        Animator CopyInto(Animator a) { a.enabled = enabled; a.name = name; return a; }
    }
}
