// Stand-in for nend's Unity plugin error event data (NendUnityPlugin.Common.NendAdErrorEventArgs):
// the type a banner's AdFailedToReceive event carries. The blank ads of the stand-in never fail.
using System;

namespace NendUnityPlugin.Common
{
	public class NendAdErrorEventArgs : EventArgs
	{
	}
}
