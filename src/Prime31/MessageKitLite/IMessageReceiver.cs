/*
 * Callback contracts for receivers that take an integer message type plus zero, one or two typed
 * parameters.
 */
namespace Prime31.MessageKitLite
{
    public interface IMessageReceiver
    {
        void onMessageReceived( int messageType );
    }

    public interface IMessageReceiver<U>
    {
        void onMessageReceived( int messageType, U param );
    }

    public interface IMessageReceiver<U,V>
    {
        void onMessageReceived( int messageType, U firstParam, V secondParam );
    }
}
