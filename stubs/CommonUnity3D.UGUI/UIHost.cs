// Not part of the maker's UI library: the host's way (the example's, a test's) to see and use the UI of
// the stand-in. A node is shown when it is under a DisplayRoot and it and its ancestors are Visible
// (its GameObject is active in the hierarchy); the list and Find leave out what lies wholly off the
// screen. See README.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using CommonUnity3D.UGUIEditor.UI;

namespace CommonUnity3D.UGUI
{
    public static class UIHost
    {
        /// <summary>The shown nodes as an indented tree, one per line: name (type) "text".</summary>
        public static string ListScreen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DisplayRoot root in DisplayRoot.Roots)
            {
                List(root, 0, sb);
            }
            return sb.ToString();
        }

        static void List(DisplayNode node, int depth, StringBuilder sb)
        {
            if (!Listed(node))
            {
                return;
            }
            sb.Append(' ', depth * 2).Append(node.Name.Length > 0 ? node.Name : "-");
            if (node.GetType() != typeof(DisplayNode))
            {
                sb.Append(" (").Append(node.GetType().Name).Append(')');
            }
            string text = node.HostText;
            if (!string.IsNullOrEmpty(text))
            {
                sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            }
            sb.Append('\n');
            foreach (DisplayNode child in node.AllChildren)
            {
                List(child, depth + 1, sb);
            }
        }

        /// <summary>The shown node named so (depth first), or null. The name may be a path of names,
        /// each found below the one before ("sp_severs/bt_choosesever"), and a name may end in "#n"
        /// for its n-th match (1 is the first).</summary>
        public static DisplayNode Find(string path)
        {
            DisplayNode whole = FindBelow(null, path);
            if (whole != null || !path.Contains("/"))
            {
                return whole;
            }
            DisplayNode node = null;
            foreach (string part in path.Split('/'))
            {
                node = FindBelow(node, part);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        static DisplayNode FindBelow(DisplayNode top, string name)
        {
            int nth = 1;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
            {
                name = name.Substring(0, hash);
            }
            List<DisplayNode> found = new List<DisplayNode>();
            foreach (DisplayNode node in top == null ? (IEnumerable<DisplayNode>)DisplayRoot.Roots : top.AllChildren)
            {
                Collect(node, name, found);
            }
            return nth >= 1 && nth <= found.Count ? found[nth - 1] : null;
        }

        static void Collect(DisplayNode node, string name, List<DisplayNode> found)
        {
            if (!Listed(node))
            {
                return;
            }
            if (node.Name == name)
            {
                found.Add(node);
            }
            foreach (DisplayNode child in node.AllChildren)
            {
                Collect(child, name, found);
            }
        }

        /// <summary>Whether the node is shown.</summary>
        public static bool IsShown(DisplayNode node)
        {
            if (node == null || node.IsDisposed || !node.UnityObject.activeInHierarchy)
            {
                return false;
            }
            return Root(node) is DisplayRoot;
        }

        /// <summary>Whether a touch reaches the node: it is Enable and IsInteractive and no node above
        /// it has EnableChildren off.</summary>
        public static bool TakesTouches(DisplayNode node)
        {
            if (!node.Enable || !node.IsInteractive)
            {
                return false;
            }
            for (DisplayNode p = node.Parent; p != null; p = p.Parent)
            {
                if (!p.EnableChildren)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool Click(string path)
        {
            DisplayNode node = Find(path);
            return node != null && Click(node, ScreenPosition(node));
        }

        /// <summary>A click at position on a shown node: a toggle or check box flips, then the node's
        /// pointer down, up and click events are raised. A node that doesn't take touches gets
        /// DisplayNode.event_PointerClick2 instead. False if nothing took the click.</summary>
        public static bool Click(DisplayNode node, Vector2 position)
        {
            if (!IsShown(node))
            {
                return false;
            }
            PointerEventData data = new PointerEventData { position = position };
            if (!TakesTouches(node))
            {
                DisplayNode.event_PointerClick2?.Invoke(node, data);
                return false;
            }
            node.OnHostClick();
            node.event_PointerDown?.Invoke(node, data);
            node.event_PointerUp?.Invoke(node, data);
            node.event_PointerClick?.Invoke(node, data);
            return true;
        }

        /// <summary>Types into a shown text input: its text is set (raising its value-changed event if
        /// it changes), then editing ends (its end-edit event).</summary>
        public static bool Type(string path, string text)
        {
            UETextInput input = Find(path) as UETextInput;
            if (input == null || !TakesTouches(input))
            {
                return false;
            }
            input.Input.Text = text;
            input.Input.event_EndEdit?.Invoke(input.Input.Text);
            return true;
        }

        /// <summary>A drag by (dx, dy) screen pixels over a shown node: pointer down, one move (with the
        /// "Mouse X"/"Mouse Y" axes set to the drag for that moment), pointer up.</summary>
        public static bool Drag(string path, float dx, float dy)
        {
            DisplayNode node = Find(path);
            if (node == null || !IsShown(node) || !TakesTouches(node))
            {
                return false;
            }
            Vector2 start = ScreenPosition(node);
            Vector2 end = new Vector2(start.x + dx, start.y + dy);
            node.event_PointerDown?.Invoke(node, new PointerEventData { position = start });
            UnityHost.SetAxis("Mouse X", dx);
            UnityHost.SetAxis("Mouse Y", dy);
            node.event_PointerMove?.Invoke(node, new PointerEventData { position = end });
            UnityHost.SetAxis("Mouse X", 0);
            UnityHost.SetAxis("Mouse Y", 0);
            node.event_PointerUp?.Invoke(node, new PointerEventData { position = end });
            return true;
        }

        /// <summary>Whether the list and Find see the node: active in the hierarchy, not a part of a
        /// widget, on the screen.</summary>
        static bool Listed(DisplayNode node)
        {
            return node.UnityObject.activeInHierarchy && !node.IsPart && !OffScreen(node);
        }

        static DisplayNode Root(DisplayNode node)
        {
            while (node.Parent != null)
            {
                node = node.Parent;
            }
            return node;
        }

        /// <summary>Whether the node lies wholly outside the screen (a panel parked far away is not
        /// seen, nor is what it holds).</summary>
        static bool OffScreen(DisplayNode node)
        {
            Vector2 centre = ScreenPosition(node);
            Vector2 half = node.Size2D / 2;
            return centre.x + half.x < 0 || centre.x - half.x > Screen.width || centre.y + half.y < 0 || centre.y - half.y > Screen.height;
        }

        /// <summary>The centre of the node in screen pixels, from the bottom left as Unity's pointer
        /// (the root's top left is the screen's).</summary>
        public static Vector2 ScreenPosition(DisplayNode node)
        {
            Vector2 size = node.Size2D;
            Vector3 centre = node.Transform.TransformPoint(new Vector3(size.x / 2, -size.y / 2, 0)) - Root(node).Transform.position;
            return new Vector2(centre.x, Screen.height + centre.y);
        }
    }
}
