/*
 * Bridges the game's Events enum to MessageKitLite's integer message types. Each Post casts the
 * event to int and forwards only the payload. AddObserver and RemoveObserver loop over the given
 * events and register or unregister the receiver once per event. The overloads that take an owner
 * object just forward to the receiver's own extension, so the owner plays no part.
 */
using Prime31.MessageKitLite;

namespace EpicSim3.Battle
{
    // Events-based Post/AddObserver/RemoveObserver over MessageKitLite. The sender is unused; the
    // payload types pick the table, so a post reaches the observers registered with the same types.
    public static class MessageKitExtensions
    {
        public static void Post<T>(this object sender, Events evt, T payload)
        {
            // T is inferred from the argument's static type. An int held in an object variable is
            // therefore posted under object, not int, and misses observers registered for int.
            MessageKitLite<T>.post((int)evt, payload);
        }

        public static void Post<T, U>(this object sender, Events evt, T first, U second)
        {
            MessageKitLite<T, U>.post((int)evt, first, second);
        }

        public static void AddObserver<T>(this IMessageReceiver<T> receiver, params Events[] events)
        {
            foreach (var e in events) MessageKitLite<T>.addObserver((int)e, receiver);
        }

        public static void AddObserver<T, U>(this IMessageReceiver<T, U> receiver, params Events[] events)
        {
            foreach (var e in events) MessageKitLite<T, U>.addObserver((int)e, receiver);
        }

        public static void AddObserver<T>(this object owner, IMessageReceiver<T> handler, params Events[] events)
        {
            // This call binds to the receiver overload, because events cannot stand in for a
            // handler argument, so it does not recurse.
            handler.AddObserver(events);
        }

        public static void AddObserver<T, U>(this object owner, IMessageReceiver<T, U> handler, params Events[] events)
        {
            handler.AddObserver(events);
        }

        public static void RemoveObserver<T>(this IMessageReceiver<T> receiver, params Events[] events)
        {
            // Removal goes to the MessageKitLite<T> table, so it has to use the same type
            // arguments and events as the matching AddObserver call to reach the receiver.
            foreach (var e in events) MessageKitLite<T>.removeObserver((int)e, receiver);
        }

        public static void RemoveObserver<T, U>(this IMessageReceiver<T, U> receiver, params Events[] events)
        {
            foreach (var e in events) MessageKitLite<T, U>.removeObserver((int)e, receiver);
        }

        public static void RemoveObserver<T>(this object owner, IMessageReceiver<T> handler, params Events[] events)
        {
            handler.RemoveObserver(events);
        }

        public static void RemoveObserver<T, U>(this object owner, IMessageReceiver<T, U> handler, params Events[] events)
        {
            handler.RemoveObserver(events);
        }
    }
}
