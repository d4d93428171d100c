// Stand-in for the Unity engine (not the real engine): colliders, renderers, materials and editor attributes.
using System;

namespace UnityEngine
{
    /// <summary>Marks a method the editor offers in a component's context menu; nothing runs it at play time.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    /// <summary>What a touch hits: a disabled collider lets no click through (see UICamera.Notify).</summary>
    public class Collider : Behaviour { }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Material : Object
    {
        public int renderQueue { get; set; } = 2000;
    }

    public class Renderer : Component
    {
        Material mMaterial;

        /// <summary>The renderer's own material, made on first use as Unity does.</summary>
        public Material material { get { return mMaterial ?? (mMaterial = new Material { name = name + " (Instance)" }); } set { mMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component { }

    public class ParticleSystemRenderer : Renderer { }
}
