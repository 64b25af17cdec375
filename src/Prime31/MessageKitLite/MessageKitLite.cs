using System;
using System.Collections.Generic;
using UnityEngine;


namespace Prime31.MessageKitLite
{
	/// <summary>
	/// central class that registers objects wishing to receive messages.
	/// </summary>
	public static class MessageKitLite
	{
		/// <summary>
		/// One receiver list per message type. Lists stay in the table even after they become
		/// empty.
		/// </summary>
		static Dictionary<int,List<IMessageReceiver>> _messageTable = new Dictionary<int,List<IMessageReceiver>>();


		/// <summary>
		/// Registering the same handler twice for one type is ignored, so it is called once per
		/// post.
		/// </summary>
		public static void addObserver( int messageType, IMessageReceiver handler )
		{
			List<IMessageReceiver> receivers = null;
			if( !_messageTable.TryGetValue( messageType, out receivers ) )
			{
				receivers = new List<IMessageReceiver>();
				_messageTable.Add( messageType, receivers );
			}

			if( !receivers.Contains( handler ) )
				_messageTable[messageType].Add( handler );
		}


		/// <summary>
		/// A handler or message type that was never registered is silently ignored.
		/// </summary>
		public static void removeObserver( int messageType, IMessageReceiver handler )
		{
			List<IMessageReceiver> receivers = null;
			if( _messageTable.TryGetValue( messageType, out receivers ) )
			{
				if( receivers.Contains( handler ) )
					receivers.Remove( handler );
			}
		}


		/// <summary>
		/// A type with no observers does nothing. Receivers are called newest first. Handlers added
		/// during a post are not called until the next post.
		/// </summary>
		public static void post( int messageType )
		{
			List<IMessageReceiver> receivers = null;

			if( _messageTable.TryGetValue( messageType, out receivers ) )
			{
				// we invert the loop in case someone decided it was a great idea to remove himself in response to his message received
				for( var i = receivers.Count - 1; i >= 0; i-- )
					receivers[i].onMessageReceived( messageType );
			}
		}


		/// <summary>
		/// Drops every observer of this one type. Later adds start a fresh list.
		/// </summary>
		public static void clearMessageTable( int messageType )
		{
			if( _messageTable.ContainsKey( messageType ) )
				_messageTable.Remove( messageType );
		}


		public static void clearMessageTable()
		{
			_messageTable.Clear();
		}

	}


	/// <summary>
	/// contains extended functionality that allows for parameters being sent as part of the message
	/// </summary>
	public static class MessageKitLite<U>
	{
		static Dictionary<int,List<IMessageReceiver<U>>> _messageTable = new Dictionary<int,List<IMessageReceiver<U>>>();


		public static void addObserver( int messageType, IMessageReceiver<U> handler )
		{
			List<IMessageReceiver<U>> receivers = null;
			if( !_messageTable.TryGetValue( messageType, out receivers ) )
			{
				receivers = new List<IMessageReceiver<U>>();
				_messageTable.Add( messageType, receivers );
			}

			if( !receivers.Contains( handler ) )
				_messageTable[messageType].Add( handler );
		}


		public static void removeObserver( int messageType, IMessageReceiver<U> handler )
		{
			List<IMessageReceiver<U>> receivers = null;
			if( _messageTable.TryGetValue( messageType, out receivers ) )
			{
				if( receivers.Contains( handler ) )
					receivers.Remove( handler );
			}
		}


		/// <summary>
		/// The same param instance is passed to every receiver, so changes made by one handler are
		/// seen by the ones called after it.
		/// </summary>
		public static void post( int messageType, U param )
		{
			List<IMessageReceiver<U>> receivers = null;

			if( _messageTable.TryGetValue( messageType, out receivers ) )
			{
				// we walk a copy, as a receiver may post again in response and receivers other than himself may leave the list
				receivers = new List<IMessageReceiver<U>>( receivers );
				for( var i = receivers.Count - 1; i >= 0; i-- )
					receivers[i].onMessageReceived( messageType, param );
			}
		}


		public static void clearMessageTable( int messageType )
		{
			if( _messageTable.ContainsKey( messageType ) )
				_messageTable.Remove( messageType );
		}


		public static void clearMessageTable()
		{
			_messageTable.Clear();
		}

	}


	/// <summary>
	/// contains extended functionality that allows for 2 parameters being sent as part of the message
	/// </summary>
	public static class MessageKitLite<U,V>
	{
		static Dictionary<int,List<IMessageReceiver<U,V>>> _messageTable = new Dictionary<int,List<IMessageReceiver<U,V>>>();


		public static void addObserver( int messageType, IMessageReceiver<U,V> handler )
		{
			List<IMessageReceiver<U,V>> receivers = null;
			if( !_messageTable.TryGetValue( messageType, out receivers ) )
			{
				receivers = new List<IMessageReceiver<U,V>>();
				_messageTable.Add( messageType, receivers );
			}

			if( !receivers.Contains( handler ) )
				_messageTable[messageType].Add( handler );
		}


		public static void removeObserver( int messageType, IMessageReceiver<U,V> handler )
		{
			List<IMessageReceiver<U,V>> receivers = null;
			if( _messageTable.TryGetValue( messageType, out receivers ) )
			{
				if( receivers.Contains( handler ) )
					receivers.Remove( handler );
			}
		}


		public static void post( int messageType, U firstParam, V secondParam )
		{
			List<IMessageReceiver<U,V>> receivers = null;

			if( _messageTable.TryGetValue( messageType, out receivers ) )
			{
				// we invert the loop in case someone decided it was a great idea to remove himself in response to his message received
				for( var i = receivers.Count - 1; i >= 0; i-- )
					receivers[i].onMessageReceived( messageType, firstParam, secondParam );
			}
		}


		public static void clearMessageTable( int messageType )
		{
			if( _messageTable.ContainsKey( messageType ) )
				_messageTable.Remove( messageType );
		}


		public static void clearMessageTable()
		{
			_messageTable.Clear();
		}

	}
}
