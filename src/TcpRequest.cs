/*
 * Sends one length-prefixed message over TCP from a background thread and exposes it as a Unity
 * coroutine. DoRequest starts a thread running SendWorker, yields each frame until it ends, then
 * logs any error and passes the answer bytes to the callback. With leaveConnection the client and
 * stream are kept in fields and reused; otherwise each request opens and closes its own
 * connection.
 */
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using global::System;
using global::System.IO;

public class TcpRequest
{
	public delegate void OnResponse(byte[] answer);

	public class RequestResult
	{
		public string Error;

		public Exception reason;

		public byte[] response;
	}

	private bool requestInProgress;

	private string addr;

	private int port;

	private TcpClient mClient;

	private NetworkStream mStream;

	public TcpRequest(string addr, int port)
	{
		this.port = port;
		this.addr = addr;
	}

	/// <summary>
	/// Frames the payload with a 4-byte big-endian length: 300 bytes go out as 00 00 01 2C followed
	/// by the data. Returns header plus payload size.
	/// </summary>
	private int DoWrite(byte[] data, NetworkStream stream)
	{
		byte[] array = data;
		byte[] bytes = BitConverter.GetBytes(array.Length);
		if (BitConverter.IsLittleEndian)
		{
			Array.Reverse(bytes);
		}
		stream.Write(bytes, 0, 4);
		stream.Write(array, 0, array.Length);
		return 4 + array.Length;
	}

	/// <summary>
	/// Loops until exactly len bytes arrive, pausing 10 ms between partial reads; a read of 0 means
	/// the peer closed and raises IOException.
	/// </summary>
	private byte[] ReadBuff(NetworkStream stream, int len)
	{
		byte[] array = new byte[len];
		int i = 0;
		while (i < len)
		{
			int read = stream.Read(array, i, len - i);
			if (read <= 0)
			{
				throw new IOException("Connection closed");
			}
			i += read;
			if (i < len)
			{
				Thread.Sleep(10);
			}
		}
		return array;
	}

	private byte[] ReadAnswer(NetworkStream stream)
	{
		byte[] array = ReadBuff(stream, 4);
		if (BitConverter.IsLittleEndian)
		{
			Array.Reverse(array);
		}
		int num = BitConverter.ToInt32(array, 0);
		// Rejects negative lengths and answers over 1,048,576 bytes before allocating the buffer.
		if (num < 0 || num > 1048576)
		{
			throw new Exception("Invalid answer");
		}
		return ReadBuff(stream, num);
	}

	private RequestResult SendWorker(byte[] data, bool waitForAnswer, string addr = "localhost", int port = 159, bool leaveConnection = false)
	{
		RequestResult requestResult = new RequestResult();
		TcpClient tcpClient = null;
		NetworkStream networkStream = null;
		if (leaveConnection)
		{
			tcpClient = mClient;
			networkStream = mStream;
		}
		try
		{
			// Reconnects when there is no kept connection or it is no longer usable; without
			// leaveConnection this always opens a new connection.
			if (tcpClient == null || !tcpClient.Connected || !networkStream.CanWrite)
			{
				tcpClient = new TcpClient(addr, port);
				networkStream = tcpClient.GetStream();
				if (leaveConnection)
				{
					mClient = tcpClient;
					mStream = networkStream;
				}
			}
			DoWrite(data, networkStream);
			networkStream.Flush();
			if (waitForAnswer)
			{
				requestResult.response = ReadAnswer(networkStream);
			}
		}
		catch (SocketException ex)
		{
			// Failures are stored in the result rather than thrown, so the thread always finishes
			// and response stays null.
			requestResult.Error = "SocketException";
			requestResult.reason = ex;
		}
		catch (Exception ex2)
		{
			requestResult.Error = "Exception";
			requestResult.reason = ex2;
		}
		finally
		{
		}
		// Kept connections stay open for the next request.
		if (!leaveConnection)
		{
			if (tcpClient != null)
			{
				tcpClient.Close();
			}
			if (networkStream != null)
			{
				networkStream.Close();
			}
		}
		return requestResult;
	}

	public IEnumerator DoRequest(Thrift.Protocol.TAbstractBase data, bool waitForAnswer, bool leaveConnection = false, OnResponse onResponse = null)
	{
		return DoRequest(Thrift.Transport.TMemoryBuffer.SerializeCompact(data), waitForAnswer, leaveConnection, onResponse);
	}

	public IEnumerator DoRequest(byte[] data, bool waitForAnswer, bool leaveConnection, OnResponse onResponse = null)
	{
		RequestResult requestResult = null;
		// The blocking socket work runs off the main thread; requestResult is read only after the
		// thread has ended.
		Thread thread = new Thread((ThreadStart)delegate
		{
			requestResult = SendWorker(data, waitForAnswer, addr, port, leaveConnection);
		});
		thread.Start();
		do
		{
			yield return null;
		}
		while (thread.IsAlive);
		try
		{
			if (requestResult.Error != null)
			{
				UnityEngine.Debug.LogException(requestResult.reason);
			}
		}
		catch (Exception exception)
		{
			UnityEngine.Debug.LogException(exception);
		}
		// On failure the callback receives null, and it is not called at all when no answer was
		// awaited.
		if (waitForAnswer && onResponse != null)
		{
			onResponse(requestResult.response);
		}
	}
}
