using System;
namespace TorneNex
{
	/// <summary>
	/// The state of the communication connection.
	/// </summary>
	internal enum ConnectionState
	{
		/// <summary>
		/// The numbers are set explicitly, so reordering the members does not change any value.
		/// Renumbering would change what a stored or cast integer means.
		/// </summary>
		NotConnected = 0,
		/// <summary>
		/// ConnectionEstablished is distinct from Connected, so checks for a live connection must
		/// choose which of the two they accept.
		/// </summary>
		ConnectionEstablished = 1,
		Connected = 2,
		/// <summary>
		/// Distinct from NotConnected, Failed and Shutdown, so handlers can tell a dropped link
		/// from one that never opened or was closed on purpose.
		/// </summary>
		ConnectionBroken = 3,
		Failed = 4,
		Shutdown = 5
	}

	/// <summary>
	/// Callback delegate when the connection status changes.
	/// </summary>
	/// <param name="isConnected">True if connected</param>
	public delegate void ConnectionStatusChangeHandler(bool isConnected);

	/// <summary>
	/// Callback delegate when a gesture is recognized on an overlay.
	/// </summary>
	/// <param name="gestureType">The type of gesture</param>
	/// <param name="ptStart">The start point of the gesture</param>
	/// <param name="ptEnd">The end point of the gesture</param>
	public delegate void GestureHandler(string gestureType, System.Windows.Point ptStart, System.Windows.Point ptEnd);

	/// <summary>
	/// Interface for connection communication
	/// </summary>
	internal interface ICommunicationClient
	{
		/// <summary>
		/// Connect to server
		/// </summary>
		/// <param name="timeout">Timeout attempt</param>
		void Connect(int timeout);

		/// <summary>
		/// Begins reading data from the client asynchronously.
		/// </summary>
		/// <param name="buffer">The buffer to recieve data.</param>
		/// <param name="offset">The offset to rstart writing to the buffer.</param>
		/// <param name="count">The maximum number of bytes read from the client.</param>
		/// <param name="callback">The callback to call on completion.</param>
		/// <param name="state">The state object to give to the callback.</param>
		/// <returns>A reference used to retrieve the byte count that is read from the client.</returns>
		System.IAsyncResult BeginRead(byte[] buffer, int offset, int count, System.AsyncCallback callback, object state);

		/// <summary>
		/// Completes an asynchronous read from the the client.
		/// </summary>
		/// <param name="result">The reference generated from BeginRead</param>
		/// <returns>The number of bytes wrote to the buffer.</returns>
		int EndRead(System.IAsyncResult result);

		/// <summary>
		/// Begins writing data to the client asynchronously.
		/// </summary>
		/// <param name="buffer">The buffer containing the data.</param>
		/// <param name="offset">The offset to start the data in the buffer.</param>
		/// <param name="count">The number of bytes to write to the client.</param>
		/// <param name="callback">The callback to invoke upon completion.</param>
		/// <param name="state">The state object to pass to the callback.</param>
		/// <returns>A reference used to retreive the number of bytes written to the client.</returns>
		System.IAsyncResult BeginWrite(byte[] buffer, int offset, int count, System.AsyncCallback callback, object state);

		/// <summary>
		/// Completes an asynchronous write to the client.
		/// </summary>
		/// <param name="result">The reference generated from BeginWrite.</param>
		void EndWrite(System.IAsyncResult result);

		/// <summary>
		/// Flush the stream for the message.
		/// </summary>
		void Flush();

		/// <summary>
		/// Closes the communication pipe with the client.
		/// </summary>
		void Close();
	}
}
