// The host's part: the game, BepInEx's chainloader and a player's keys around the plug-in, printing what happens.
using System;
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using TF2MedicMod;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

// Set before anything is created, so code that checks NetworkServer.active takes its server path
// for the whole run.
NetworkServer.active = true;
// The plug-in is added before LoadContent, so whatever it registers on being added, such as a
// content pack provider, is in place when the game collects content.
new GameObject("BepInEx_Manager").AddComponent<TF2MedicPlugin>();
ContentManager.LoadContent();
// The first survivor def is taken as the plug-in's. The printed count shows whether it is the only
// one.
var survivor = ContentManager.survivorDefs.First();
Console.WriteLine($"Loaded {Language.GetString(survivor.displayNameToken)}: {ContentManager.survivorDefs.Length} survivor(s), {ContentManager.buffDefs.Length} buffs");

Console.WriteLine("-- character select");
// Instantiating the display prefab stands for the character select screen.
Object.Instantiate(survivor.displayPrefab);

var master = new GameObject("MedicMaster").AddComponent<CharacterMaster>();
master.bodyPrefab = survivor.bodyPrefab;
// The body comes from master.bodyPrefab, which is the plug-in's body prefab set on the line above.
var medic = master.SpawnBody(Vector3.zero, Quaternion.identity);
var commando = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
// Clones the Commando body, renames it so Target() can print who is tracked, and puts it on the
// given team.
CharacterBody Spawn(string name, TeamIndex team, Vector3 position)
{
    var body = Object.Instantiate(commando, position, Quaternion.identity).GetComponent<CharacterBody>();
    body.gameObject.name = name;
    body.teamComponent.teamIndex = team;
    return body;
}
// The ally stands 10 units along z and the enemy 20 along x, so each can be aimed at on its own
// from the medic at the origin.
var ally = Spawn("Ally", TeamIndex.Player, new Vector3(0, 0, 10));
var enemy = Spawn("Enemy", TeamIndex.Monster, new Vector3(20, 0, 0));
var input = medic.inputBank;
Console.WriteLine($"Spawned {medic.gameObject.name} through a CharacterMaster, an ally and an enemy");

// Gives the name of each buff the body has. A stacking buff also gets its count, as in "name x3".
string Buffs(CharacterBody b) => string.Join(" ", ContentManager.buffDefs.Where(b.HasBuff).Select(d => d.name + (d.canStack ? "x" + b.GetBuffCount(d) : "")));
void Show(string label, CharacterBody b) => Console.WriteLine($"  {label,-7} health {b.healthComponent.health:0.#}/{b.healthComponent.fullHealth:0} barrier {b.healthComponent.barrier:0.#} regen {b.regen:0.##}/s [{Buffs(b)}]");
void Charge() => Console.WriteLine($"  charge {medic.skillLocator.special.stock}");
void Aim(CharacterBody target) => input.aimDirection = (target.corePosition - input.aimOrigin).normalized;
void Hit(CharacterBody victim, float damage) => victim.healthComponent.TakeDamage(new DamageInfo { damage = damage, attacker = enemy.gameObject, position = victim.corePosition });
// Holds the button down for exactly one step and then releases it, so a skill sees a single press.
// Passing by ref lets the writes reach the input bank's own field.
void Press(ref InputBankTest.ButtonState button) { button.down = true; Engine.Step(1); button.down = false; }
// The "&& h" check uses Unity's object test, so a destroyed hurt box also prints none.
string Target() => medic.GetComponent<PatientTracker>().GetTrackingTarget() is HurtBox h && h ? h.healthComponent.gameObject.name : "none";

Console.WriteLine("-- passives");
// At 50 steps a second, 1 + 360 steps are 7.22 s and 1 + 720 steps are 14.42 s, which the labels
// round to 7 s and 14 s.
Engine.Step(1);
Show("spawn", medic);
Engine.Step(360);
Show("7 s", medic);
Engine.Step(360);
Show("14 s", medic);
Hit(medic, 30);
Show("hit", medic);
Aim(ally); Engine.Step(5); Console.WriteLine($"  tracker aimed at ally: {Target()}");
Aim(enemy); Engine.Step(5); Console.WriteLine($"  tracker aimed at enemy: {Target()}");
input.aimDirection = Vector3.up; Engine.Step(5); Console.WriteLine($"  tracker aimed at the sky: {Target()}");

Console.WriteLine("-- medigun on the ally, until charged");
// The ally is hurt first, so the beam has missing health to restore.
Hit(ally, 60);
Aim(ally);
input.skill1.down = true;
// Each pass is 50 steps, one second. The ally, the medic and the charge print after seconds 1, 6,
// 11 and so on, until the special's stock reaches 100, the stock uber requires.
for (int second = 0; medic.skillLocator.special.stock < 100; second++)
{
    Engine.Step(50);
    if (second % 5 == 0) { Show("ally", ally); Show("medic", medic); Charge(); }
}
Show("ally", ally); Charge();

Console.WriteLine("-- ubercharge while beaming the ally; the enemy hits both");
// Uber is the fourth skill. It starts only with the full 100 charge the loop has just built.
Press(ref input.skill4);
Engine.Step(10);
// After 10 steps (0.2 s) of uber, the enemy hits both bodies for 40, so the printout shows what
// uber does to incoming damage.
Hit(medic, 40); Hit(ally, 40);
Show("medic", medic); Show("ally", ally); Charge();
Console.WriteLine($"  overlays on medic: {string.Join(",", medic.modelLocator.modelTransform.GetComponent<CharacterModel>().currentOverlays.Select(m => m.name))}");
// 1 + 10 + 600 steps put this print 12.22 s after the press, and the next 100 steps bring it to
// 14.22 s.
Engine.Step(600);
Show("medic", medic); Charge();
Engine.Step(100);
Show("medic", medic); Show("ally", ally);
Console.WriteLine($"  overlays on medic: {medic.modelLocator.modelTransform.GetComponent<CharacterModel>().currentOverlays.Count}");

Console.WriteLine("-- crossbow at the ally");
// The beam is released, and the run waits 2 s before testing the crossbow.
input.skill1.down = false;
Engine.Step(100);
Hit(ally, 100);
Show("ally", ally);
// The bolt gets 30 steps, 0.6 s, to reach the ally 10 units away.
Press(ref input.skill2);
Engine.Step(30);
Show("ally", ally);

Console.WriteLine("-- medigun on the enemy");
Aim(enemy);
input.skill1.down = true;
// 60 steps are 1.2 s of beam on the enemy. The extra step after release lets the beam end before
// the print.
Engine.Step(60);
input.skill1.down = false;
Engine.Step(1);
Show("enemy", enemy); Charge();

Console.WriteLine("-- crossbow at the enemy");
Engine.Step(50);
Show("enemy", enemy);
Press(ref input.skill2);
Engine.Step(30);
Show("enemy", enemy);
// Lists the prefab of every effect spawned so far in the run.
Console.WriteLine($"  effects: {string.Join(", ", EffectManager.spawnedEffects.Select(e => e.prefab.name))}");

Console.WriteLine("-- projectile shield, with the enemy standing in it");
// The enemy is moved 1.5 units below the medic and healed to full, so it stands inside the shield
// once the shield is raised.
enemy.transform.position = medic.transform.position + new Vector3(0, -1.5f, 0);
enemy.healthComponent.Heal(enemy.healthComponent.fullHealth, default);
Show("enemy", enemy);
Press(ref input.skill3);
for (int i = 0; i < 5; i++) { Engine.Step(5); Show("enemy", enemy); }
// Unity names an instantiated copy with "(Clone)". The lookup expects the shield to have been made
// a child of the medic.
var shield = medic.transform.Find("MedicShield(Clone)").gameObject;
var locator = shield.GetComponent<ChildLocator>();
var allyCollider = ally.GetComponent<CapsuleCollider>();
// SendMessage calls the trigger handler directly, as if the ally's collider had entered that
// trigger.
locator.FindChild("ShieldDisableCollisions1").gameObject.SendMessage("OnTriggerEnter", allyCollider);
Console.WriteLine($"  ally's collider ignores the shield's collisions: {Physics.GetIgnoreCollision(locator.FindChild("ShieldCollisions").GetComponent<MeshCollider>(), allyCollider)}");
// 1 + 25 + 605 steps are 631, about 12.6 s after the press, just past the 12.5 s mark the printout
// names.
Engine.Step(605);
var shieldModel = locator.FindChild("ShieldModel").gameObject;
int toggles = 0;
bool wasShown = shieldModel.activeInHierarchy;
// Counts how often the model's visibility flips over the next 50 steps, one second.
for (int i = 0; i < 50; i++)
{
    Engine.Step(1);
    if (shieldModel.activeInHierarchy != wasShown) { toggles++; wasShown = !wasShown; }
}
// "shield" tests as false once Unity has destroyed the object.
Console.WriteLine($"  fading from 12.5 s: the shield model blinked {toggles} times in the next second, shield {(shield ? "still up" : "gone")}");
// 80 more steps make 761 in all, about 15.2 s after the press.
Engine.Step(80);
Console.WriteLine($"  at 15 s the shield is {(shield ? "still up" : "gone")}");
