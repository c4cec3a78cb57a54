/*
 * Maps socket errors to the save and login service result enums: not connected, timed out, refused
 * and aborted become ConnectionError, and every other code becomes Fail, identically for both
 * enums.
 */
using System.Net.Sockets;
using com.selsario.services;

public static class SocketErrorExtension
{
	public static SaveServiceResult ToSaveServiceResult(this SocketError socketError)
	{
		switch (socketError)
		{
		case SocketError.NotConnected:
		case SocketError.TimedOut:
		case SocketError.ConnectionRefused:
		case SocketError.OperationAborted:
			return SaveServiceResult.ConnectionError;
		default:
			return SaveServiceResult.Fail;
		}
	}

	public static LoginServiceResult ToLoginServiceResult(this SocketError socketError)
	{
		switch (socketError)
		{
		case SocketError.NotConnected:
		case SocketError.TimedOut:
		case SocketError.ConnectionRefused:
		case SocketError.OperationAborted:
			return LoginServiceResult.ConnectionError;
		default:
			return LoginServiceResult.Fail;
		}
	}
}
