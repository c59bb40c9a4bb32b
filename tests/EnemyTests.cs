/*
 * Exercises each enemy controller in a freshly loaded scene on a 9 by 5 field of normal tiles,
 * stepping the engine frame by frame and asserting on AI state, health, animator states and
 * spawned objects. Enemies arrive by one of two routes. Spawn adds a marker and
 * network-instantiates the prefab with that marker's id. FromMarker lets Test edit mode spawn the
 * enemy from its marker. Player stands a character on a tile top, and Place teleports components
 * between tiles mid-test to change what an enemy sees. Because EngineTest resets the loop and
 * seeds the random generator with 7, the frame counts in the asserts are repeatable.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : EngineTest
{
	/// <summary>
	/// Loaded in the constructor, and xUnit builds a new instance for each test; it supplies the
	/// player prefab and the marker registry that Spawn and FromMarker use.
	/// </summary>
	readonly Scene scene;
	/// <summary>
	/// Indexed [x, z] with x in 0..8 and z in 0..4, the order Field passes to AddTile, so field[3,
	/// 2] is the fourth tile of the middle row.
	/// </summary>
	readonly Tile[,] field;

	public EnemyTests()
	{
		scene = Scene.Load();
		field = Field(scene, 9, 5);
		// One frame runs before any test body, so the new tiles have been through a tick before
		// the first player or enemy is placed on them.
		EngineLoop.Tick();
	}

	/// <summary>
	/// Returns every live EnemyController; tests use it to count enemies that markers spawn,
	/// including replacements after a death.
	/// </summary>
	static EnemyController[] Enemies() { return UnityEngine.Object.FindObjectsOfType<EnemyController>(); }

	CharController Player(int x, int z)
	{
		// Instantiates the player prefab at the tile's top centre; the cast throws if the clone is
		// not a CharController.
		return (CharController)UnityEngine.Object.Instantiate(scene.playerPrefab, field[x, z]._centerTop, Quaternion.identity);
	}

	/// <summary>An enemy spawned as its marker would spawn it, at level offset 0.</summary>
	T Spawn<T>(string name, int x, int z) where T : EnemyController
	{
		Marker marker = scene.markers.AddMarker(name + "Marker", field[x, z]);
		// A frame passes after adding the marker and before its id is read into the spawn data.
		EngineLoop.Tick();
		// The instantiation data is the marker id, level offset 0 and false, which is what the
		// summary means by spawning as its marker would.
		GameObject go = PhotonNetwork.Instantiate(name, field[x, z]._centerTop, Quaternion.identity, 0, new object[] { marker.id, 0, false });
		// A second frame gives the new enemy one update before the caller inspects it;
		// GetComponent returns null if the prefab lacks T.
		EngineLoop.Tick();
		return go.GetComponent<T>();
	}


	/// <summary>An enemy spawned by its marker in Test mode, at level offset 0.</summary>
	EnemyController FromMarker(string name, int x, int z)
	{
		scene.markers.AddMarker(name + "Marker", field[x, z]);
		EngineLoop.Tick();
		// Test mode spawns enemies from markers; Single below throws unless exactly one enemy
		// exists two frames after the switch.
		LevelManager.inst.SetEditMode(EditModes.Test);
		EngineLoop.Tick(2);
		EnemyController enemy = Enemies().Single();
		// Forced to 0 after the spawn so that marker-spawned enemies match the offset-0 enemies
		// made by Spawn.
		enemy.levelOffset = 0;
		return enemy;
	}

	/// <summary>
	/// Moves only the transform, with no physics or pathing, so the enemy sees the player jump
	/// tiles within a single frame.
	/// </summary>
	static void Place(Component c, Tile t) { c.transform.position = t._centerTop; }

	[Fact]
	public void EnemyWakesPathsAttacksAndDies()
	{
		CharController player = Player(7, 2);
		EnemyController goblin = FromMarker("Goblin", 0, 2);
		// A marker-spawned goblin begins Idle with setup already done.
		Assert.Equal((EnemyStates.Idle, true), (goblin.CurrentAIState, goblin.setup));
		// With the player at (7,2), seven tiles along x from the goblin at (0,2), thirty frames
		// must leave it Idle; waking depends on the player coming closer, not on time.
		EngineLoop.Tick(30);
		Assert.Equal(EnemyStates.Idle, goblin.CurrentAIState);
		Place(player, field[3, 2]);
		// Moving the player to (3,2) must bring the goblin to Attacking within the default 600
		// frames.
		Assert.True(TickUntil(() => goblin.CurrentAIState == EnemyStates.Attacking));
		// When attacking begins it is within 0..1 of its target, and its x shows it walked away
		// from its spawn tile toward the player.
		Assert.InRange(goblin.rangeFromTarget, 0f, 1f);
		Assert.True(goblin.transform.position.x > 1.5f);
		Assert.True(TickUntil(() => player.health < 100f));
		// One goblin hit takes exactly 10 from 100.
		Assert.Equal(90f, player.health);

		// The player's first child BoxCollider, moved onto the goblin and enabled, acts as a sword
		// strike; after one frame the goblin must be at 20 health with the player recorded as
		// lastAttacker.
		BoxCollider sword = player.GetComponentInChildren<BoxCollider>();
		sword.transform.position = goblin.transform.position;
		sword.enabled = true;
		EngineLoop.Tick();
		Assert.Equal((20f, player), (goblin.health, goblin.lastAttacker));
		// 100 damage exceeds the remaining 20, so the state turns Dead inside the call, with no
		// tick needed.
		goblin.DamageUnit(100f, player);
		Assert.Equal(EnemyStates.Dead, goblin.CurrentAIState);
		EngineLoop.Tick(70);
		// After 70 frames the object has been destroyed; Unity's overloaded == makes a destroyed
		// reference compare equal to null.
		Assert.True(goblin == null);
		// Within 250 frames exactly one replacement enemy exists in Test mode.
		Assert.True(TickUntil(() => Enemies().Length == 1, 250));
		EnemyController again = Enemies().Single();
		// Dropping the replacement to y -5, below the field, makes it Dead after a single frame.
		again.transform.position = new Vector3(0f, -5f, 2f);
		EngineLoop.Tick();
		Assert.Equal(EnemyStates.Dead, again.CurrentAIState);
	}

	[Fact]
	public void CasterCastsAtThePlayersTileAndStrikesCloseTargets()
	{
		CharController player = Player(4, 2);
		EC_Caster caster = Spawn<EC_Caster>("Caster", 1, 2);
		// Two frames let the player's currentTile resolve to the tile it was instantiated on,
		// which is kept as the cast's expected target.
		EngineLoop.Tick(2);
		Tile stood = player.currentTile;
		Assert.Same(field[4, 2], stood);
		// Casting must begin within 400 frames, and the caster's position is recorded at that
		// moment.
		Assert.True(TickUntil(() => caster.casting, 400));
		Vector3 at = caster.transform.position;
		// Moving the player two tiles mid-cast must not move the caster during the next 20 frames.
		Place(player, field[6, 2]);
		EngineLoop.Tick(20);
		Assert.Equal(at, caster.transform.position);
		Assert.True(TickUntil(() => !caster.casting, 60));
		GameObject cloud = UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.name == "Cloud(Clone)").gameObject;
		// The cloud lands 0.1 above the tile the player stood on when the cast began, not the tile
		// they moved to; Vector3 == compares approximately.
		Assert.True(stood._centerTop + new Vector3(0f, 0.1f, 0f) == cloud.transform.position);

		// StartAttack chooses by rangeFromTarget: 0.5 plays Attack and 5 plays Bolt. Each state is
		// read straight after the call, with no tick between.
		caster.rangeFromTarget = 0.5f;
		caster.StartAttack();
		Assert.Equal(Animator.StringToHash("Base Layer.Attack"), caster._animator.GetCurrentAnimatorStateInfo(0).nameHash);
		caster.rangeFromTarget = 5f;
		caster.StartAttack();
		Assert.Equal(Animator.StringToHash("Base Layer.Bolt"), caster._animator.GetCurrentAnimatorStateInfo(0).nameHash);
	}

	[Fact]
	public void ChargerChargesOnlyOnLevelClearGround()
	{
		CharController player = Player(5, 2);
		Tile between = field[3, 2];
		// Removing tile (3,2) opens a gap between the charger at (1,2) and the player at (5,2).
		MeshBuilder.inst.RemoveTile(between);
		EC_Charger charger = null;
		// Output captures console text, where the charger writes why a charge failed; the
		// TickUntil result inside is ignored and only the log is checked.
		string log = Output(() =>
		{
			charger = Spawn<EC_Charger>("Charger", 1, 2);
			TickUntil(() => charger.targetInSight && charger.CurrentAIState != EnemyStates.Idle, 60);
			charger.blockInput = true;
			EngineLoop.Tick(10);
		});
		Assert.Contains("Failed charge - gap in ground", log);
		// Refilling the gap with a tile raised by 1.5 changes the failure to an obstacle, reported
		// by the tile's object name.
		between = scene.AddTile(TileType.Normal, 3, 2);
		between.GrowHeight(1.5f);
		Assert.Contains("Failed charge - object in path: Tile_Normal", Output(() => EngineLoop.Tick(310)));
		// With the gap level again, raising only the player's tile by 0.5 makes the height
		// difference the reason for refusing.
		between.GrowHeight(-1.5f);
		field[5, 2].GrowHeight(0.5f);
		Place(player, field[5, 2]);
		Assert.Contains("Failed charge - bad yDiff", Output(() => EngineLoop.Tick(310)));
		// Once everything is level and rangeFromTarget is forced to 4, the next attempt within 310
		// frames charges and enters ChargeBuildUp.
		field[5, 2].GrowHeight(-0.5f);
		Place(player, field[5, 2]);
		charger.rangeFromTarget = 4f;

		Assert.Contains("CHARGING!", Output(() => EngineLoop.Tick(310)));
		int charging = Animator.StringToHash("Base Layer.ChargeBuildUp");
		Assert.Equal(charging, charger._animator.GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.True(TickUntil(() => charger.transform.position.x > 1.2f, 60));
		// A stun during the charge does not take: stunned stays false.
		charger.StunUnit(2f);
		Assert.False(charger.stunned);
		Assert.True(TickUntil(() => player.health < 100f, 120));
		// The charge hit costs exactly 10.
		Assert.Equal(90f, player.health);
		Vector3 hitAt = player.transform.position;
		EngineLoop.Tick(20);
		// Twenty frames after the hit, the player has been pushed more than 0.2 along +x and the
		// charger is still behind them.
		Assert.True(player.transform.position.x > hitAt.x + 0.2f);
		Assert.True(charger.transform.position.x < player.transform.position.x);
	}

	[Fact]
	public void GolemSummonsMinisOntoFreeTilesUpToItsMaximum()
	{
		CharController player = Player(5, 2);
		EC_Golem golem = Spawn<EC_Golem>("Golem", 3, 2);
		// Waits for the first summon, then runs one more frame before reading the list as minis;
		// Cast throws if any entry is not an EC_GolemMini.
		Assert.True(TickUntil(() => golem.spawnedEnemies.Count > 0, 120));
		EngineLoop.Tick();
		EC_GolemMini[] minis = golem.spawnedEnemies.Cast<EC_GolemMini>().ToArray();
		// The golem summons two or three minis, each at a distinct position.
		Assert.InRange(minis.Length, 2, 3);
		Assert.Equal(minis.Length, minis.Select(m => m.transform.position).Distinct().Count());
		foreach (EC_GolemMini m in minis)
		{
			// Each mini is flagged as summoned, points back to the golem and shares its parent
			// marker.
			Assert.Equal((true, golem, golem.parentMarker), (m.isSummoned, m.summonedBy, m.parentMarker));
			// Each mini lies 0.6 to 2.9 from the golem, at the height of the player's tile top.
			Assert.InRange(Vector3.Distance(m.transform.position, golem.transform.position), 0.6f, 2.9f);
			Assert.Equal(player.currentTile._centerTop.y, m.transform.position.y);
		}
		// Capping maxSpawnedEnemies at the current count means two further StartAttack calls and
		// 70 frames add no minis.
		golem.maxSpawnedEnemies = minis.Length;
		golem.StartAttack();
		golem.StartAttack();
		EngineLoop.Tick(70);
		Assert.Equal(minis.Length, golem.spawnedEnemies.Count);

		// TriggerDamage hurts the player at once and, after a frame, pushes them along +x, away
		// from the golem at the lower x index.
		golem.TriggerDamage(player);
		EngineLoop.Tick();
		Assert.True(player.health < 100f);
		Assert.True(player.GetComponent<Rigidbody>().velocity.x > 0f);
	}

	[Fact]
	public void MiniGolemAssemblesThenScattersOnDeath()
	{
		EC_GolemMini mini = Spawn<EC_GolemMini>("MiniGolem", 2, 2);
		// A fresh mini has neither setup nor an enabled animator, and its chest holds one rock
		// away from the chest's local origin.
		Assert.False(mini.setup || mini._animator.enabled);
		Transform chest = mini.chestAt;
		Assert.Equal(1, chest.childCount);
		Vector3 start = chest.GetChild(0).localPosition;
		Assert.NotEqual(Vector3.zero, start);
		// After 75 frames it is set up and animating, and the rock rests at the chest's origin.
		EngineLoop.Tick(75);
		Assert.True(mini.setup && mini._animator.enabled);
		Assert.True(chest.GetChild(0).localPosition == Vector3.zero);
		Transform rock = chest.GetChild(0);
		// KillUnit detaches the rock to the scene root, puts it on layer 9 and gives it a
		// Rigidbody.
		mini.KillUnit();
		Assert.Equal((null, 9), (rock.parent, rock.gameObject.layer));
		Assert.NotNull(rock.GetComponent<Rigidbody>());
		// Switching to Test and back to Craft clears the loose rock after one frame.
		LevelManager.inst.SetEditMode(EditModes.Test);
		LevelManager.inst.SetEditMode(EditModes.Craft);
		EngineLoop.Tick();
		Assert.True(rock == null);
	}

	[Fact]
	public void HeavySwingsFrontallyOrTurnsAndIsStoppedByAStun()
	{
		// The player at (2,3) is one z step from the heavy at (2,2).
		CharController player = Player(2, 3);
		EC_Heavy heavy = Spawn<EC_Heavy>("Heavy", 2, 2);
		// Hashes of full state paths, compared with the current state's nameHash.
		int frontal = Animator.StringToHash("Attacks.Frontal Attack"), right90 = Animator.StringToHash("Attacks.90 Right");
		// From its spawn facing, the heavy plays the frontal attack, and the hit lands within 30
		// frames of that.
		Assert.True(TickUntil(() => heavy._animator.GetCurrentAnimatorStateInfo(0).nameHash == frontal, 120));
		Assert.True(TickUntil(() => player.health < 100f, 30));
		EngineLoop.Tick(40);
		// Moving the player to the diagonal tile (3,3) leads to the 90 Right attack.
		Place(player, field[3, 3]);
		Assert.True(TickUntil(() => heavy._animator.GetCurrentAnimatorStateInfo(0).nameHash == right90, 200));
		EngineLoop.Tick(5);
		Assert.True(heavy.attacking);
		// Moving the player far away mid-swing does not cancel the attack: 30 frames later it is
		// still Attacking and faces y 90.
		Place(player, field[8, 0]);
		EngineLoop.Tick(30);
		Assert.Equal(EnemyStates.Attacking, heavy.CurrentAIState);
		Assert.InRange(heavy.transform.eulerAngles.y, 89f, 91f);
		// A stun ends the attack at once, without a tick, clearing attacking and disabling the hit
		// collider.
		heavy.StunUnit(1f);
		Assert.True(heavy.stunned && !heavy.attacking && !heavy.hitCollider.enabled);
	}

	[Fact]
	public void SelfDestructCountsDownInvincibleThenExplodes()
	{
		CharController player = Player(3, 2);
		EC_SelfDestruct bomb = Spawn<EC_SelfDestruct>("Bomb", 2, 2);
		float health = player.health;
		Color start = bomb._skinRenderer.material.color;
		// The first lethal hit arms the bomb: it becomes invincible, input is blocked and the skin
		// turns red.
		bomb.DamageUnit(100f, player);
		Assert.True(bomb.invincible && bomb.blockInput);
		Assert.Equal(Color.red, bomb._skinRenderer.material.color);
		// The second hit lands while the bomb is invincible.
		bomb.DamageUnit(100f, player);
		// After 65 frames the skin colour is back to its start value and the bomb has still not
		// died.
		EngineLoop.Tick(65);
		Assert.Equal(start, bomb._skinRenderer.material.color);
		Assert.NotEqual(EnemyStates.Dead, bomb.CurrentAIState);
		// By frame 125 it is Dead and an Explosion clone exists. The player is pushed along +x and
		// has lost GetDamageAmount times explodeDamageMultiplier, checked to three decimal places.
		EngineLoop.Tick(60);
		Assert.Equal(EnemyStates.Dead, bomb.CurrentAIState);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Explosion(Clone)");
		Assert.True(player.GetComponent<Rigidbody>().velocity.x > 0f);
		Assert.Equal(health - bomb.GetDamageAmount() * bomb.explodeDamageMultiplier, player.health, 3);
	}

	[Fact]
	public void SlugBurstPoisonsThePlayerBesideItAndHoldsStill()
	{
		CharController player = Player(3, 2);
		EC_Slug slug = Spawn<EC_Slug>("Slug", 2, 2);
		// Poison is applied within 120 frames while the player stands beside the slug, and the
		// burst particle is playing.
		Assert.True(TickUntil(() => player.effects.Count > 0, 120));
		Assert.True(slug.attackParticle.isPlaying);
		Vector3 at = slug.transform.position;
		// Moving the player away leaves the one applied effect in place, and it is of type Poison.
		Place(player, field[6, 0]);
		Effect poison = player.effects.Single();
		Assert.Equal(EffectType.Poison, poison.type);
		// Forty frames later the burst is still playing and the slug has not moved.
		EngineLoop.Tick(40);
		Assert.True(slug.attackParticle.isPlaying);
		Assert.Equal(at, slug.transform.position);
		// By 25 frames after that, the burst has stopped.
		EngineLoop.Tick(25);
		Assert.False(slug.attackParticle.isPlaying);
		// About 130 frames after the move the poison has expired, leaving the player at 80, a loss
		// of 20.
		EngineLoop.Tick(65);
		Assert.Empty(player.effects);
		Assert.InRange(player.health, 79.9f, 80.1f);
	}

	[Fact]
	public void SlugStruckDeadInAFightExplodesDiesAndItsMarkerSpawnsOneMore()
	{
		CharController player = Player(3, 2);
		EnemyController slug = FromMarker("Slug", 2, 2);
		Assert.True(TickUntil(() => slug.CurrentAIState == EnemyStates.Attacking, 300));
		// A lethal hit during an attack plays Explode first; 30 frames later the slug is not yet
		// Dead.
		slug.DamageUnit(100f, player);
		EngineLoop.Tick(30);
		Assert.Equal(Animator.StringToHash("Base Layer.Explode"), slug._animator.GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.NotEqual(EnemyStates.Dead, slug.CurrentAIState);
		// The slug dies within 30 more frames and is destroyed within 180. After 180 further
		// frames, exactly one new EC_Slug exists.
		Assert.True(TickUntil(() => slug.CurrentAIState == EnemyStates.Dead, 30));
		Assert.True(TickUntil(() => slug == null, 180));
		EngineLoop.Tick(180);
		Assert.IsType<EC_Slug>(Enemies().Single());
	}

	[Fact]
	public void ChargerUpCloseSwingsLikeTheHeavyAndHurts()
	{
		CharController player = Player(2, 4);
		// The Charger marker's enemy is cast to EC_Heavy, and the cast throws if its controller
		// does not derive from it.
		EC_Heavy charger = (EC_Heavy)FromMarker("Charger", 2, 2);
		// With the player two z steps away, the enemy lands a hit within 400 frames and is still
		// attacking.
		Assert.True(TickUntil(() => player.health < 100f, 400));
		Assert.True(charger.attacking);
	}

	[Fact]
	public void GolemPutsItsWeaponAwayWhenItsSwingEnds()
	{
		Player(3, 3);
		EC_Golem golem = (EC_Golem)FromMarker("Golem", 3, 2);
		// Waits for the first hit collider to switch on as the swing starts, then for attacking to
		// end, after which that collider must be off again.
		Assert.True(TickUntil(() => golem.hitColliders[0].enabled, 600));
		Assert.True(TickUntil(() => !golem.attacking, 60));
		Assert.False(golem.hitColliders[0].enabled);
	}

	[Fact]
	public void SummonerSummonsNearThePlayerThenFightsUpClose()
	{
		CharController player = Player(6, 2);
		EC_Summoner summoner = Spawn<EC_Summoner>("Summoner", 1, 2);
		// The first summon appears within 500 frames, no more than 3.75 from the player and at the
		// height of the player's tile top.
		Assert.True(TickUntil(() => summoner.spawnedEnemies.Count == 1, 500));
		EnemyController first = summoner.spawnedEnemies[0];
		Assert.True(Vector3.Distance(first.transform.position, player.transform.position) <= 3.75f);
		Assert.Equal(first.transform.position.y, player.currentTile._centerTop.y);
		// Summoning leaves flash and circle effect clones in the scene.
		string[] effects = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.name).ToArray();
		Assert.Contains("SummonFlash(Clone)", effects);
		Assert.Contains("SummonCircle(Clone)", effects);
		// A second summon follows, and 400 more frames add none.
		Assert.True(TickUntil(() => summoner.spawnedEnemies.Count == 2, 400));
		EngineLoop.Tick(400);
		Assert.Equal(2, summoner.spawnedEnemies.Count);

		// With the summons' input blocked, only the summoner reacts to the player.
		foreach (EnemyController e in summoner.spawnedEnemies) e.blockInput = true;
		// Moving the player to (1,3), one z step from the summoner at (1,2), turns it to face that
		// way and then makes it attack. eulerAngles.y lies in 0..360, so this range accepts only 0
		// to 0.1.
		Place(player, field[1, 3]);
		EngineLoop.Tick(30);
		Assert.InRange(summoner.transform.eulerAngles.y, -0.1f, 0.1f);
		Assert.True(TickUntil(() => summoner._animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Attack"), 60));
	}

	[Fact]
	public void TeleporterGlidesToAFreeTileAndShootsFromRange()
	{
		CharController player = Player(7, 1);
		EC_Teleporter teleporter = Spawn<EC_Teleporter>("Teleporter", 2, 4);
		// The teleporter starts attacking from (2,4) against the player at (7,1) and hits within
		// 200 frames.
		Assert.True(TickUntil(() => teleporter.CurrentAIState == EnemyStates.Attacking, 30));
		Assert.True(TickUntil(() => player.health < 100f, 200));
		Vector3 before = teleporter.transform.position;
		// The collider switching off and then back on brackets one teleport. The new spot is more
		// than 3.5 from the old one and more than 2.5 from the player.
		Assert.True(TickUntil(() => !teleporter._collider.enabled, 400));
		Assert.True(TickUntil(() => teleporter._collider.enabled, 60));
		Vector3 after = teleporter.transform.position;
		Assert.True(Vector3.Distance(before, after) > 3.5f);
		Assert.True(Vector3.Distance(player.transform.position, after) > 2.5f);

		teleporter.blockInput = false;
		// HighClimb is invoked through SendMessage with a target tile; after one frame the yaw
		// rounds to a multiple of 90.
		teleporter.SendMessage("HighClimb", field[8, 4]);
		EngineLoop.Tick();
		Assert.Equal(0f, Mathf.Round(teleporter.transform.eulerAngles.y) % 90f);
		// blockInput is still false 70 frames later.
		EngineLoop.Tick(70);
		Assert.False(teleporter.blockInput);
	}
}
