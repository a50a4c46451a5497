// Stand-in for UNet (UnityEngine.Networking): on the host an Rpc simply runs, spawned objects get a netId, writers queue values for readers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Imitates the host side: Spawn takes netIds from a counter that starts at 1 and records the
    /// object, and a reader replays, in order, a copy of the values its writer queued.
    /// </summary>
    public struct NetworkInstanceId
    {
        public uint Value;
        public NetworkInstanceId(uint value) { Value = value; }
        public override string ToString() => Value.ToString();
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
    }

    public class NetworkBehaviour : MonoBehaviour { }

    public static class NetworkServer
    {
        private static uint nextId = 1;
        internal static readonly Dictionary<uint, GameObject> spawned = new Dictionary<uint, GameObject>();

        public static bool active { get; set; }

        public static void Spawn(GameObject obj)
        {
            var identity = obj.GetComponent<NetworkIdentity>();
            if (!identity) { Debug.Log("Spawn object " + obj.name + " has no NetworkIdentity"); return; }
            identity.netId = new NetworkInstanceId(nextId++);
            spawned[identity.netId.Value] = obj;
        }
    }

    public class NetworkWriter
    {
        internal readonly Queue<object> values = new Queue<object>();
        public void Write(NetworkInstanceId value) => values.Enqueue(value);
        public void Write(byte value) => values.Enqueue(value);
        public void Write(Component value) => values.Enqueue(value ? value.gameObject : null);
    }

    public class NetworkReader
    {
        private readonly Queue<object> values;
        public NetworkReader(NetworkWriter writer) { values = new Queue<object>(writer.values); }
        public NetworkInstanceId ReadNetworkId() => (NetworkInstanceId)values.Dequeue();
        public byte ReadByte() => (byte)values.Dequeue();
        public GameObject ReadGameObject() => (GameObject)values.Dequeue();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpc : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVar : Attribute { }
}
