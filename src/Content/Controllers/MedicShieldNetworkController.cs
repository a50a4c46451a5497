/*
 * Lets the server tell every client to attach the shield to a given object, half a unit below that
 * object's origin.
 */
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using RoR2;

namespace TF2MedicMod.Content.Controllers
{
	public class MedicShieldNetworkController : NetworkBehaviour
	{
		[ClientRpc]
		public void RpcPosition(GameObject parent)
		{
			this.transform.SetParent(parent.transform);
            this.transform.localPosition = new Vector3(0, -0.5f, 0);
        }
	}
}
