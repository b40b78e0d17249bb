/*
 * Serializable description of one network request, holding its connection type, URL, input values,
 * follow-up action settings, response bytes and callback name, with animation on unless the
 * constructor turns it off.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class ConnectionRequest
{
	public CONNECTION_TYPE type;
	public string url = string.Empty;
	public List<object> input = new List<object>();
	public bool cancelable;
	public POST_ACTION_TYPE postAction;
	public int postParam;
	public Transform postTarget;
	public byte[] response;
	public string callback = string.Empty;
	public bool signature;
	public bool isAnimFlag = true;

	public ConnectionRequest() { }

	public ConnectionRequest( CONNECTION_TYPE t, bool _is_anim = true )
	{
		type = t;
		isAnimFlag = _is_anim;
	}
}
