/*
 * Builds and registers two projectile prefabs, a crossbow bolt and a deployable shield.
 * RegisterProjectiles must run both Create methods before passing the results to
 * Content.AddProjectilePrefab, because the static fields stay null until those methods fill them.
 * The bolt is a clone of the game's BellBall projectile, stripped down so it flies straight,
 * sticks on impact and hands its hit logic to CrossbowController. The shield is cloned from an
 * asset-bundle prefab and given networking, a state machine that starts in ActiveMedicShield,
 * collision layers, hitboxes and an overlap attack.
 */
using System;
using TF2MedicMod;
using TF2MedicMod.SkillStates;
using RoR2;
using R2API;
using UnityEngine;
using UnityEngine.Networking;
using RoR2.Projectile;
using EntityStates;

namespace TF2MedicMod.Modules
{
    internal static class Projectiles
    {
        internal static GameObject boltPrefab;
        internal static GameObject medicShieldPrefab;

        internal static void RegisterProjectiles()
        {
            CreateCrossbowBolt();
            CreateProjectileShield();


            AddProjectile(boltPrefab);

            AddProjectile(medicShieldPrefab);
        }

        internal static void AddProjectile(GameObject projectileToAdd)
        {
            Content.AddProjectilePrefab(projectileToAdd);
        }

        private static void CreateCrossbowBolt()
        {
            boltPrefab = CloneProjectilePrefab("BellBall", "MedicCrossbowProjectile");
            // Removing these leaves a bolt with no explosion, overlap damage, hitbox group, camera
            // shake or constant force, so its only effect comes from sticking.
            UnityEngine.Object.Destroy(boltPrefab.GetComponent<ProjectileImpactExplosion>());
            UnityEngine.Object.Destroy(boltPrefab.GetComponent<ProjectileOverlapAttack>());
            UnityEngine.Object.Destroy(boltPrefab.GetComponent<HitBoxGroup>());
            UnityEngine.Object.Destroy(boltPrefab.GetComponent<ShakeEmitter>());
            UnityEngine.Object.Destroy(boltPrefab.GetComponent<ConstantForce>());

            ProjectileStickOnImpact stickOnImpact = boltPrefab.GetComponent<ProjectileStickOnImpact>();
            // Sticking to both characters and world geometry matters because CrossbowController
            // acts only on a stuck bolt that has a victim.
            stickOnImpact.ignoreCharacters = false;
            stickOnImpact.ignoreWorld = false;
            stickOnImpact.alignNormals = true;
            stickOnImpact.stickSoundString = "";

            // Adding the controller to the prefab means every spawned bolt runs the
            // stick-then-heal-or-damage logic on the server.
            boltPrefab.AddComponent<CrossbowController>();

            ProjectileSimple projectileSimple = boltPrefab.GetComponent<ProjectileSimple>();
            projectileSimple.desiredForwardSpeed = 200;

            ApplyTorqueOnStart applyTorque = boltPrefab.GetComponent<ApplyTorqueOnStart>();
            // With randomize off and a zero torque, the clone gets no spin at start.
            applyTorque.randomize = false;
            applyTorque.localTorque = Vector3.zero;

            //trail
            var trailController = boltPrefab.AddComponent<TF2MedicMod.Content.Controllers.CrossbowTrailController>();
            // The heal trail is instantiated as a child of the prefab itself, so each spawned bolt
            // carries its own copy.
            trailController.healTrailPrefab = UnityEngine.Object.Instantiate(TF2MedicPlugin.healCrossTrail, boltPrefab.transform);

            // Clearing the AkEvent data leaves the clone without the source prefab's Wwise event.
            boltPrefab.GetComponent<AkEvent>().data = null;

            var boltController = boltPrefab.GetComponent<ProjectileController>();
            // The custom ghost is used only if the asset bundle contains it; otherwise the cloned
            // ghost stays as it is, and only a found ghost is scaled by 4.
            if (Assets.mainAssetBundle.LoadAsset<GameObject>("CrossbowBoltForwardProj") != null)
            {
                boltController.ghostPrefab = CreateGhostPrefab("CrossbowBoltForwardProj");
                boltController.ghostPrefab.transform.localScale *= 4;
            }
        }

        private static void CreateProjectileShield()
        {
            medicShieldPrefab = PrefabAPI.InstantiateClone(Assets.mainAssetBundle.LoadAsset<GameObject>("MedigunShieldSpawn.prefab"), "MedicShield", true);

            medicShieldPrefab.AddComponent<TF2MedicMod.Content.Controllers.MedicShieldNetworkController>();
            medicShieldPrefab.AddComponent<GenericOwnership>();

            // The state machine starts every spawned shield in ActiveMedicShield.
            EntityStateMachine esm = medicShieldPrefab.AddComponent<EntityStateMachine>();
            esm.initialStateType = new SerializableEntityStateType(typeof(ActiveMedicShield));

            NetworkIdentity identity = medicShieldPrefab.GetComponent<NetworkIdentity>();
            // Each of these components is fetched first and added only if absent, so a bundle
            // prefab that already has one does not get a duplicate.
            if (!identity) identity = medicShieldPrefab.AddComponent<NetworkIdentity>();

            NetworkStateMachine nstatem = medicShieldPrefab.AddComponent<NetworkStateMachine>();
            ProjectileNetworkTransform ntransform = medicShieldPrefab.GetComponent<ProjectileNetworkTransform>();
            if (!ntransform) ntransform = medicShieldPrefab.AddComponent<ProjectileNetworkTransform>();
            ntransform.allowClientsideCollision = true;

            // The state machine and the NetworkStateMachine are linked both ways so the shield's
            // entity state can be networked.
            esm.networker = nstatem;
            esm.networkIdentity = identity;
            nstatem.stateMachines = new EntityStateMachine[]
            {
                esm
            };

            medicShieldPrefab.layer = 14;
            var childlocator = medicShieldPrefab.GetComponentInChildren<ChildLocator>();
            var shieldModel = childlocator.FindChild("ShieldModel").gameObject;
            shieldModel.layer = 14;

            var shieldCollisions = childlocator.FindChild("ShieldCollisions").gameObject;
            MeshCollider collisionMesh = shieldCollisions.GetComponent<MeshCollider>();
            if (!collisionMesh) collisionMesh = shieldCollisions.AddComponent<MeshCollider>();

            // A temporary sphere primitive supplies Unity's built-in sphere mesh for the collision
            // MeshCollider. The primitive object is then destroyed, while its shared mesh stays
            // assigned.
            var fakeCollider = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            fakeCollider.layer = 12;

            fakeCollider.transform.SetParent(shieldCollisions.transform);
            Mesh fakeMesh = fakeCollider.GetComponent<MeshFilter>().sharedMesh;
            collisionMesh.sharedMesh = fakeMesh;
            UnityEngine.Object.Destroy(fakeCollider);
            shieldCollisions.layer = 12;

            var disableCollisions = childlocator.FindChild("ShieldDisableCollisions1").gameObject;
            disableCollisions.layer = 12;
            // Each disable-collision child gets an IgnoreFriendlyColliders that points at the
            // sphere collision mesh, unless it already has one.
            if (!disableCollisions.GetComponent<IgnoreFriendlyColliders>())
            {
                var ig = disableCollisions.AddComponent<IgnoreFriendlyColliders>();
                ig.colliderToIgnore = collisionMesh;
            }

            var disableCollisions2 = childlocator.FindChild("ShieldDisableCollisions2").gameObject;
            disableCollisions2.layer = 12;
            if (!disableCollisions2.GetComponent<IgnoreFriendlyColliders>())
            {
                var ig = disableCollisions2.AddComponent<IgnoreFriendlyColliders>();
                ig.colliderToIgnore = collisionMesh;
            }

            var shieldWorldCollisions = childlocator.FindChild("ShieldWorldCollisions").gameObject;
            shieldWorldCollisions.layer = 11;
            var hitboxM = childlocator.FindChild("ShieldHitboxM");
            var hitboxL = childlocator.FindChild("ShieldHitboxL");
            var hitboxR = childlocator.FindChild("ShieldHitboxR");

            // The three hitbox children are grouped under the name MediShield for the
            // ProjectileOverlapAttack added next.
            Prefabs.SetupHitbox(medicShieldPrefab, "MediShield", new Transform[] { hitboxM, hitboxL, hitboxR });

            medicShieldPrefab.AddComponent<ProjectileOverlapAttack>();
            ProjectileController projController = medicShieldPrefab.GetComponent<ProjectileController>();
            if (!projController) projController = medicShieldPrefab.AddComponent<ProjectileController>();
            // Prediction is turned off so clients do not spawn their own predicted copy of the
            // shield.
            projController.allowPrediction = false;


            // Registration comes last, after every component is in place.
            PrefabAPI.RegisterNetworkPrefab(medicShieldPrefab);
        }

        /// <summary>
        /// Edits the asset returned by LoadAsset directly, adding a NetworkIdentity and a
        /// ProjectileGhostController only when missing, then converting its renderers with
        /// Assets.ConvertAllRenderersToHopooShader.
        /// </summary>
        private static GameObject CreateGhostPrefab(string ghostName)
        {
            var ghostPrefab = Assets.mainAssetBundle.LoadAsset<GameObject>(ghostName);
            if (!ghostPrefab.GetComponent<NetworkIdentity>()) ghostPrefab.AddComponent<NetworkIdentity>();
            if (!ghostPrefab.GetComponent<ProjectileGhostController>()) ghostPrefab.AddComponent<ProjectileGhostController>();

            Assets.ConvertAllRenderersToHopooShader(ghostPrefab);

            return ghostPrefab;
        }

        /// <summary>
        /// Loads the vanilla projectile by name under Prefabs/Projectiles/ and returns a PrefabAPI
        /// clone named newPrefabName.
        /// </summary>
        private static GameObject CloneProjectilePrefab(string prefabName, string newPrefabName)
        {
            return PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/" + prefabName), newPrefabName);
        }
    }
}
