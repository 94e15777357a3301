// Stand-in for the nend plug-in (NendUnityPlugin.AD / NendUnityPlugin.Common). No ad network can be
// reached here: unless AdStandIn.Fill is set, a shown banner raises AdFailedToReceive on the next frame.
using System;
using UnityEngine;

namespace NendUnityPlugin.Common
{
	public sealed class NendAdErrorEventArgs : EventArgs { }
}

namespace NendUnityPlugin.AD
{
	using NendUnityPlugin.Common;

	public sealed class NendAdBanner : MonoBehaviour
	{
		public event EventHandler AdLoaded, AdReceived, AdClicked, AdBacked;
		public event EventHandler<NendAdErrorEventArgs> AdFailedToReceive;

		bool shown;

		public void Show() => shown = true;

		void Update()
		{
			if (!shown) return;
			shown = false;
			if (AdStandIn.Fill)
			{
				AdLoaded?.Invoke(this, EventArgs.Empty);
				AdReceived?.Invoke(this, EventArgs.Empty);
			}
			else AdFailedToReceive?.Invoke(this, new NendAdErrorEventArgs());
		}

		public void Hide() => shown = false;
	}
}
