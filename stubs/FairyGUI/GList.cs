// Stands in for FairyGUI's GList: items are child components made from urls (or the list's default
// item), kept in a pool when removed; numItems with an itemRenderer makes and fills that many items.
// The scroll position is only a number: nothing is laid out or scrolled.
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void ListItemRenderer(int index, GObject item);

    public enum ChildrenRenderOrder { Ascent, Descent, Arch }

    public class ScrollPane
    {
        public float posX { get; private set; }
        /// <summary>
        /// Stores the value at once and ignores ani; FairyGUI's ScrollPane clamps it to the
        /// scrollable range.
        /// </summary>
        public void SetPosX(float value, bool ani) { posX = value; }
    }

    public class GList : GComponent
    {
        readonly Dictionary<string, Stack<GObject>> pool = new Dictionary<string, Stack<GObject>>();
        public string defaultItem;
        public ListItemRenderer itemRenderer;
        public int columnCount, lineCount, columnGap, apexIndex;
        public bool scrollItemToViewOnClick = true;
        public ChildrenRenderOrder childrenRenderOrder;
        public ScrollPane scrollPane { get; } = new ScrollPane();
        public float viewWidth => width;

        public GObject AddItemFromPool(string url = null)
        {
            string key = UIPackage.NormalizeURL(url ?? defaultItem);
            GObject item = key != null && pool.TryGetValue(key, out Stack<GObject> s) && s.Count > 0 ? s.Pop() : UIPackage.CreateObjectFromURL(key);
            return item == null ? null : AddChild(item);
        }

        public void RemoveChildrenToPool() => RemoveChildrenToPool(0, -1);
        public void RemoveChildrenToPool(int beginIndex, int endIndex)
        {
            if (endIndex < 0 || endIndex >= numChildren) endIndex = numChildren - 1;
            for (int i = beginIndex; i <= endIndex; i++)
            {
                GObject item = RemoveChild(children[beginIndex]);
                string key = item.resourceURL ?? "";
                if (!pool.ContainsKey(key)) pool[key] = new Stack<GObject>();
                pool[key].Push(item);
            }
        }

        public int numItems
        {
            get { return numChildren; }
            set
            {
                if (value < numChildren) RemoveChildrenToPool(value, -1);
                while (numChildren < value && AddItemFromPool() != null) { }
                if (itemRenderer != null)
                    for (int i = 0; i < value; i++) itemRenderer(i, children[i]);
            }
        }

        /// <summary>
        /// Does nothing, so items stay real children; in FairyGUI this makes the list virtual and
        /// looping.
        /// </summary>
        public void SetVirtualAndLoop() { }
        public void ScrollToView(int index, bool ani) { }
    }
}
