/*
 * Network message that carries a heal beam's owner and target. On arrival it writes them into the
 * MedicHealController on the body of the player identified by playerId. Serialize and Deserialize
 * must keep the same field order: id, owner object, target object.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using R2API.Networking;
using TF2MedicMod.Content.Controllers;

namespace TF2MedicMod.Content.NetworkStuff
{
    public class SyncBeamStuff : INetMessage, ISerializableObject
    {
        // Define what you wanna sync...
        NetworkInstanceId playerId; // ... the player's identity...

        // Used for serialization
        CharacterBody healbeamOwner;
        HurtBox healbeamTarget;

        /// <summary>
        /// The empty constructor lets the messaging system create an instance before Deserialize
        /// fills it.
        /// </summary>
        public SyncBeamStuff()
        {
        }

        public SyncBeamStuff(NetworkInstanceId id, CharacterBody beamOwner, HurtBox target)
        {
            this.playerId = id;
            this.healbeamOwner = beamOwner;
            this.healbeamTarget = target;
        }

        public void Deserialize(NetworkReader reader)
        {

            this.playerId = reader.ReadNetworkId();
            // Each object is read back as a GameObject, and then the needed component is fetched
            // from it.
            this.healbeamOwner = reader.ReadGameObject().GetComponent<CharacterBody>();
            this.healbeamTarget = reader.ReadGameObject().GetComponent<HurtBox>();
        }

        public void OnReceived()
        {
            // playerId must be a character master's network id. The master is looked up, then its
            // current body, and that body's MedicHealController is updated.
            var t = Util.FindNetworkObject(this.playerId);
            var master = t.GetComponent<CharacterMaster>();
            var body = master.GetBody();
            var bodyObject = body.gameObject;

            if (bodyObject.GetComponent<MedicHealController>().currentTarget != this.healbeamTarget)
            {
                bodyObject.GetComponent<MedicHealController>().currentTarget = this.healbeamTarget;
            }

            if (bodyObject.GetComponent<MedicHealController>().doctorBody != this.healbeamOwner)
            {
                bodyObject.GetComponent<MedicHealController>().doctorBody = this.healbeamOwner;
            }
        }

        public void Serialize(NetworkWriter writer)
        {
            // Write our values into the writer...
            writer.Write(this.playerId);
            writer.Write(this.healbeamOwner);
            writer.Write(this.healbeamTarget);
        }
    }
}
