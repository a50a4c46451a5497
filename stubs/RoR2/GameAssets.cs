// Stand-in for the game's resources (LegacyResourcesAPI and the Addressables catalog): each path gives one plain asset.
using System;
using System.Collections.Generic;
using EntityStates;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public static class LegacyResourcesAPI
    {
        private static readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();

        /// <summary>
        /// Any path gives an asset, made on first use and cached after that; the game's loader
        /// gives null for a path it does not hold.
        /// </summary>
        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            if (!assets.TryGetValue(path, out var asset)) assets[path] = asset = Make(path, typeof(T));
            return asset as T;
        }

        private static UnityEngine.Object Make(string path, Type type)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(path);
            if (type == typeof(BuffDef))
            {
                var buff = ScriptableObject.CreateInstance<BuffDef>();
                buff.name = name;
                buff.iconSprite = new Sprite { name = "texBuff" + name };
                return buff;
            }
            if (type != typeof(GameObject))
            {
                var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (path.StartsWith("Prefabs/CharacterBodies/")) return MakeBody(name);
            var go = new GameObject(name, true);
            if (path.StartsWith("Prefabs/Projectiles/"))
            {
                go.AddComponent<NetworkIdentity>();
                go.AddComponent<ProjectileController>().ghostPrefab = new GameObject(name + "Ghost", true);
                go.AddComponent<ProjectileSimple>();
                go.AddComponent<ProjectileStickOnImpact>();
                go.AddComponent<ProjectileDamage>();
                go.AddComponent<ProjectileImpactExplosion>();
                go.AddComponent<ProjectileOverlapAttack>();
                go.AddComponent<HitBoxGroup>();
                go.AddComponent<ShakeEmitter>();
                go.AddComponent<ConstantForce>();
                go.AddComponent<ApplyTorqueOnStart>();
                go.AddComponent<AkEvent>();
                go.AddComponent<SphereCollider>();
            }
            else if (path.Contains("HealBeam"))
            {
                go.AddComponent<NetworkIdentity>();
                go.AddComponent<GenericOwnership>();
                go.AddComponent<HealBeamController>();
            }
            else if (path.Contains("BodyAttachments/"))
            {
                go.AddComponent<NetworkIdentity>();
                go.AddComponent<NetworkedBodyAttachment>();
                go.AddComponent<SiphonNearbyController>();
            }
            else if (path.Contains("Tracers/")) go.AddComponent<Tracer>();
            return go;
        }

        // A plain body of the game: stats, health, team, input, skills, state machines and a model with a hurt box.
        private static GameObject MakeBody(string name)
        {
            var go = new GameObject(name, true);
            var body = go.AddComponent<CharacterBody>();
            body.baseNameToken = name.ToUpperInvariant() + "_NAME";
            go.AddComponent<HealthComponent>();
            go.AddComponent<TeamComponent>();
            go.AddComponent<InputBankTest>();
            go.AddComponent<CharacterDirection>();
            go.AddComponent<SkillLocator>();
            go.AddComponent<CapsuleCollider>();
            go.AddComponent<NetworkIdentity>();
            var bodyMachine = go.AddComponent<EntityStateMachine>();
            bodyMachine.customName = "Body";
            bodyMachine.initialStateType = bodyMachine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            var weaponMachine = go.AddComponent<EntityStateMachine>();
            weaponMachine.customName = "Weapon";
            weaponMachine.initialStateType = weaponMachine.mainStateType = new SerializableEntityStateType(typeof(Idle));
            go.AddComponent<NetworkStateMachine>().stateMachines = new[] { bodyMachine, weaponMachine };

            var model = new GameObject("mdl" + name.Replace("Body", ""));
            model.transform.SetParent(go.transform);
            var characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = body;
            characterModel.itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            model.AddComponent<ChildLocator>();
            model.AddComponent<Animator>();
            body.mainHurtBox = model.AddComponent<HurtBox>();
            body.mainHurtBox.healthComponent = go.GetComponent<HealthComponent>();
            go.AddComponent<ModelLocator>().modelTransform = model.transform;
            return go;
        }
    }
}
