/*
 * Checks the SyncBeamStuff network message. Registering it again must return false, which the test
 * reads as the plug-in having registered it already. A message built from the master's net id, the
 * Medic body and an ally's hurt box is serialized, read back into a new instance and handled.
 * Handling it must write that body and target into the Medic's heal controller.
 */
using R2API.Networking;
using RoR2;
using TF2MedicMod.Content.Controllers;
using TF2MedicMod.Content.NetworkStuff;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace TF2MedicMod.Tests
{
    public class SyncBeamStuffTests : GameTest
    {
        [Fact]
        public void MessageIsRegisteredAndSetsTheBeamOnThePlayersController()
        {
            Assert.False(NetworkingAPI.RegisterMessageType<SyncBeamStuff>());

            var medic = SpawnMedic(Vector3.zero);
            var ally = Spawn(TeamIndex.Player, new Vector3(0, 0, 10));
            // The master is spawned on the server so the message can refer to it by net id.
            NetworkServer.Spawn(medic.master.gameObject);
            var controller = medic.GetComponent<MedicHealController>();
            // Cleared first, so the assertion below shows the handled message set the body.
            controller.doctorBody = null;

            var writer = new NetworkWriter();
            new SyncBeamStuff(medic.master.GetComponent<NetworkIdentity>().netId, medic, ally.mainHurtBox).Serialize(writer);
            var received = new SyncBeamStuff();
            received.Deserialize(new NetworkReader(writer));
            received.OnReceived();

            Assert.Equal(medic, controller.doctorBody);
            Assert.Equal(ally.mainHurtBox, controller.currentTarget);
        }
    }
}
