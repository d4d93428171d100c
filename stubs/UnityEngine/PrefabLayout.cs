// Stand-in for the Unity engine (not the real engine): what a prefab holds beyond the prefab rule. The project keeps
// it in its layout file (data/layout.xml); the rule applies a prefab's entries wherever it builds that component, as
// Unity builds a prefab and the prefabs nested in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    static class PrefabLayout
    {
        static Dictionary<string, XElement> prefabs;

        static XElement For(Type type)
        {
            if (prefabs == null)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "data", "layout.xml");
                prefabs = File.Exists(file)
                    ? XDocument.Load(file).Root.Elements("prefab").ToDictionary(p => (string)p.Attribute("name"))
                    : new Dictionary<string, XElement>();
            }
            prefabs.TryGetValue(type.Name, out XElement prefab);
            return prefab;
        }

        /// <summary>The length of an inspector array: the layout's where it gives one, else the rule's.</summary>
        internal static int ArrayLength(Type owner, string field, int otherwise)
        {
            XElement array = For(owner)?.Elements("array").FirstOrDefault(a => (string)a.Attribute("field") == field);
            return array != null ? (int)array.Attribute("length") : otherwise;
        }

        internal static void Apply(Component owner)
        {
            XElement prefab = For(owner.GetType());
            if (prefab == null) return;
            foreach (XElement e in prefab.Elements("object")) Build(owner, owner.transform, e);
        }

        static void Build(Component owner, Transform parent, XElement e)
        {
            string path = (string)e.Attribute("path");
            if (e.Attribute("count") == null)
            {
                Set(owner, Child(owner, parent, path), e);
                return;
            }
            int from = (int?)e.Attribute("from") ?? 0;
            for (int i = from; i < from + (int)e.Attribute("count"); i++) Set(owner, Child(owner, parent, path + i), e);
        }

        /// <summary>
        /// A descendant by a path of names, made where the prefab holds it and the rule did not; a part the rule made for a
        /// field moves where the prefab nests it. No path: the object itself.
        /// </summary>
        static Transform Child(Component owner, Transform parent, string path)
        {
            if (path == null) return parent;
            foreach (string part in path.Split('/'))
            {
                Transform next = parent.Find(part) ?? owner.transform.Find(part) ?? new GameObject(part) { isPart = true }.transform;
                next.SetParent(parent);
                parent = next;
            }
            return parent;
        }

        static void Set(Component owner, Transform t, XElement e)
        {
            GameObject go = t.gameObject;
            string component = (string)e.Attribute("component");
            if (component != null)
            {
                Type type = Engine.FindComponentType(component);
                if (go.GetComponent(type) == null) Engine.AddPart(go, type);
            }
            if (e.Attribute("name") != null) go.name = (string)e.Attribute("name");
            if (e.Attribute("index") != null)
            {
                t.parent.children.Remove(t);
                t.parent.children.Insert((int)e.Attribute("index"), t);
            }
            if (e.Attribute("group") != null) go.GetComponent<UIToggle>().group = (int)e.Attribute("group");
            if (e.Attribute("value") != null) go.GetComponent<UIToggle>().startsActive = (bool)e.Attribute("value");
            if (e.Attribute("items") != null) go.GetComponent<UIPopupList>().items.AddRange(((string)e.Attribute("items")).Split(','));
            if (e.Attribute("onClick") != null) go.GetComponent<UIButton>().onClick.Add(Handler(owner, go, e, "onClick"));
            if (e.Attribute("onChange") != null)
            {
                // The toggle or popup list on the object.
                MonoBehaviour changer = go.GetComponents<MonoBehaviour>().First(c => c.GetType().GetField("onChange") != null);
                ((List<EventDelegate>)changer.GetType().GetField("onChange").GetValue(changer)).Add(Handler(owner, go, e, "onChange"));
            }
            foreach (XElement child in e.Elements("object")) Build(owner, t, child);
            if ((bool?)e.Attribute("active") == false) go.SetActive(false);
        }

        /// <summary>A method of the prefab's component; one that takes an object is handed the one clicked.</summary>
        static EventDelegate Handler(Component owner, GameObject go, XElement e, string attribute)
        {
            return new EventDelegate((MonoBehaviour)owner, (string)e.Attribute(attribute), go);
        }
    }
}
