/*
 * Serializable holder that pairs a network error code with the title and message text given at
 * construction.
 */
using UnityEngine;
using System;

[Serializable]
public class NetworkError
{
	public NETWORK_ERROR_CODE code;

	public string title = string.Empty;

	public string message = string.Empty;

	public NetworkError( NETWORK_ERROR_CODE _code, string _title, string _message )
	{
		this.code = _code;
		this.title = _title;
		this.message = _message;
	}
}
