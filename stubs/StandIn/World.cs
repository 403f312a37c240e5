// The stand-in's world: the scene objects, fixed time steps, the ground plane (y = 0) and the
// output log where every game event is printed as one line. Not part of any real API; the host
// and the tests drive the game through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace StandIn
{
    public interface ITicking { void Tick(float dt); }

    public static class World
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly HashSet<GameObject> started = new HashSet<GameObject>();
        public static TextWriter Output = Console.Out;
        public static readonly List<string> Lines = new List<string>();

        public static void Log(string line)
        {
            Lines.Add(line);
            Output?.WriteLine(line);
        }

        internal static void Add(GameObject go) { if (!scene.Contains(go)) scene.Add(go); }
        internal static void Remove(GameObject go) { scene.Remove(go); started.Remove(go); }
        internal static bool Contains(GameObject go) => go && (scene.Contains(go) || (go.transform.parent && Contains(go.transform.parent.gameObject)));
        public static IEnumerable<GameObject> Objects => scene.Where(g => g).ToList();

        public static IEnumerable<CharacterBody> Bodies()
            => scene.Where(g => g).Select(g => Get<CharacterBody>(g)).Where(b => b && b.healthComponent && b.healthComponent.alive).ToList();
        internal static IEnumerable<Collider> Colliders()
            => Bodies().Select(b => Get<Collider>(b.gameObject)).Where(c => c);

        public static T Get<T>(GameObject go) where T : class
        {
            foreach (var c in go.components) if (c is T t) return t;
            return null;
        }
        public static bool Has<T>(GameObject go) where T : class => Get<T>(go) != null;

        // Awake/OnEnable on every part, then Start and the state machines' first states, as Unity
        // and the game do for a new object.
        public static void Start(GameObject root)
        {
            if (!root || started.Contains(root)) return;
            started.Add(root);
            var parts = root.SelfAndDescendants().SelectMany(g => g.components).ToList();
            foreach (var c in parts) Wake(c);
            foreach (var c in parts) Call(c, "Start");
            foreach (var m in parts.OfType<EntityStateMachine>()) m.Begin();
        }

        internal static void Wake(Component c)
        {
            if (c is GenericSkill skill && skill.skillDef && skill.stock < 0) skill.stock = skill.skillDef.baseMaxStock;
            if (c is HealthComponent hc) { hc.body = hc.GetComponent<CharacterBody>(); if (hc.body) hc.body.RecalculateStats(); }
            Call(c, "Awake");
            Call(c, "OnEnable");
        }

        // Unity calls these messages by name on the plug-in's own components.
        static void Call(Component c, string message)
        {
            if (c.GetType().Assembly == typeof(World).Assembly) return;
            c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(c, null);
        }

        internal static bool InStep { get; private set; }
        static readonly List<UnityEngine.Object> toDestroy = new List<UnityEngine.Object>();
        internal static void DestroyLater(UnityEngine.Object obj) => toDestroy.Add(obj);

        public static void Step()
        {
            InStep = true;
            try { StepParts(); }
            finally
            {
                InStep = false;
                foreach (var o in toDestroy.ToList()) UnityEngine.Object.DestroyImmediate(o);
                toDestroy.Clear();
            }
        }

        static void StepParts()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var go in scene.ToList()) Start(go);
            foreach (var go in scene.ToList())
                foreach (var g in go.SelfAndDescendants().ToList())
                    foreach (var c in g.components.ToList())
                    {
                        if (!c || !g) continue;
                        if (c is ITicking t) t.Tick(dt);
                        else { Call(c, "FixedUpdate"); Call(c, "Update"); }
                    }
            foreach (var go in scene.ToList()) if (go && Get<InputBankTest>(go) is InputBankTest ib) ib.EndFrame();
            Input.pressedThisFrame.Clear();
        }

        public static void Run(float seconds)
        {
            int steps = (int)Math.Round(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < steps; i++) Step();
        }

        // Removes every scene object and clears the log, for a fresh start (tests).
        public static void Clear()
        {
            foreach (var go in scene.ToList()) UnityEngine.Object.Destroy(go);
            scene.Clear();
            started.Clear();
            Lines.Clear();
        }

        public static void PressKey(KeyCode key) => Input.pressedThisFrame.Add(key);

        // The nearest thing along the ray: a body (whose capsule the ray passes within its radius
        // of), or the ground. With a team given, only that team's enemies count as bodies. As in
        // Unity, a ray that starts inside a body's capsule does not hit that body.
        public static bool Raycast(Ray ray, float maxDistance, GameObject ignore, out RaycastHit hit, float radius = 0f, TeamIndex team = TeamIndex.None)
        {
            hit = default;
            float best = maxDistance;
            bool found = false;
            var dir = ray.direction;
            foreach (var body in Bodies())
            {
                if (body.gameObject == ignore) continue;
                if (team != TeamIndex.None && !TeamComponent.AreEnemies(team, TeamComponent.GetObjectTeam(body.gameObject))) continue;
                var col = Get<Collider>(body.gameObject);
                if (!col || col.DistanceTo(ray.origin) <= 0f) continue;
                float reach = radius + 0.05f;
                for (float t = 0f; t <= best; t += 0.25f)
                {
                    var p = ray.origin + dir * t;
                    if (col.DistanceTo(p) <= reach)
                    {
                        best = t; found = true;
                        hit = new RaycastHit { point = p, normal = -dir, distance = t, collider = col };
                        break;
                    }
                }
            }
            if (dir.y < -1e-4f)
            {
                float t = -ray.origin.y / dir.y;
                if (t >= 0f && t <= best)
                {
                    found = true;
                    hit = new RaycastHit { point = ray.origin + dir * t, normal = Vector3.up, distance = t, collider = Ground };
                }
            }
            return found;
        }

        static Collider ground;
        internal static Collider Ground => ground ? ground : ground = new GameObject("Ground").AddComponent<BoxGround>();
        class BoxGround : Collider { internal override float DistanceTo(Vector3 point) => Mathf.Max(0f, point.y); }
    }
}
