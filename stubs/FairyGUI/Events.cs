// Stands in for FairyGUI's events: listeners that keep the game's callbacks and call them with an
// EventContext (sender, data, the finger's InputEvent). Finger raises the touch events.
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventDispatcher { }

    public class InputEvent
    {
        public float x { get; internal set; }
        public float y { get; internal set; }
        public int touchId { get; internal set; }
        public bool isDoubleClick { get; internal set; }
    }

    public class EventContext
    {
        internal bool captured;
        public object sender { get; internal set; }
        public object data { get; internal set; }
        public InputEvent inputEvent { get; internal set; }
        public bool isDefaultPrevented { get; private set; }
        public void PreventDefault() { isDefaultPrevented = true; }
        public void CaptureTouch() { captured = true; }
    }

    public class EventListener
    {
        readonly EventDispatcher owner;
        readonly List<EventCallback1> callbacks = new List<EventCallback1>();
        internal static InputEvent lastInput = new InputEvent();

        public EventListener(EventDispatcher owner, string type) { this.owner = owner; }

        public void Add(EventCallback1 callback) { callbacks.Add(callback); }
        public void Clear() { callbacks.Clear(); }
        public void Call() { Fire(null); }
        public void Call(object data) { Fire(data); }

        internal EventContext Fire(object data)
        {
            var context = new EventContext { sender = owner, data = data, inputEvent = lastInput };
            foreach (EventCallback1 callback in callbacks.ToArray()) callback(context);
            return context;
        }
    }

    /// <summary>Add for callbacks without a context. As an extension it is chosen only when the
    /// other Add doesn't fit, so that `Add(delegate { ... })` is not ambiguous.</summary>
    public static class EventListenerExtensions
    {
        public static void Add(this EventListener listener, EventCallback0 callback) { listener.Add(context => callback()); }
    }
}
